/*
 * Logger contract: initialize with a target environment, then send debug messages and errors.
 */
namespace Ixranix.Core.Logging
{
    public interface ILogManager
    {
        void Initialize(TargetEnvironment targetEnvironment);
        void LogDebug(string message);
        void LogDebugError(string message);
    }
}
