/*
 * Sends debug messages and errors, prefixed "db ", to the Unity console only when initialized with
 * the Test environment, and drops them otherwise.
 */
using UnityEngine;

namespace Ixranix.Core.Logging
{
    public class LogManager : ILogManager
    {
        /// <summary>
        /// Until Initialize runs, this holds the enum's default value, and that value decides
        /// whether anything is logged.
        /// </summary>
        private TargetEnvironment _targetEnvironment;

        public void Initialize(TargetEnvironment targetEnvironment)
        {
            this._targetEnvironment = targetEnvironment;
        }

        public void LogDebug(string message)
        {
            if (this._targetEnvironment != TargetEnvironment.Test)
            {
                return;
            }

            Debug.Log("db " + message);
        }

        public void LogDebugError(string message)
        {
            if (this._targetEnvironment != TargetEnvironment.Test)
            {
                return;
            }

            Debug.LogError("db " + message);
        }
    }
}
