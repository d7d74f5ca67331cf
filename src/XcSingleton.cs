/*
 * Creates one instance of T lazily on first access, separately for each T, using double-checked
 * locking on a volatile field so all threads share that single instance.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class XcSingleton<T> where T : class, new()
{
    private static object m_syncobj = new object();
    private static volatile T m_instance = null;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                lock (m_syncobj)
                {
                    if (m_instance == null)
                        m_instance = Activator.CreateInstance<T>();
                }
            }
            return m_instance;
        }
    }
}// public class XcSingleton<T>
