/*
 * Wraps Unity's Debug logging in static methods. Info and warning calls pass through an
 * IsLogEnabled gate, while error calls always log.
 */
using System;
using UnityEngine;

public class ConsoleLog
{
    private static bool IsDebugBuild
    {
        get
        {
            return Debug.isDebugBuild;
        }
    }

    /// <summary>
    /// Returns true in every case, so each gated Log and LogWarning call reaches Debug.
    /// </summary>
    private static bool IsLogEnabled()
    {
        return true;
    }

    public static void Log(object message)
    {
        if (IsLogEnabled())
        {
            Debug.Log(message);
        }
    }

    public static void Log(object message, UnityEngine.Object context)
    {
        if (IsLogEnabled())
        {
            Debug.Log(message, context);
        }
    }

    public static void LogFormat(string format, params object[] args)
    {
        if (IsLogEnabled())
        {
            // string.Format runs only inside the gate. A format with more placeholders than args,
            // such as "{0} {1}" with one arg, throws FormatException.
            var message = string.Format(format, args);
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
        if (IsLogEnabled())
        {
            Debug.LogWarning(message, context);
        }
    }

    public static void LogWarning(object message)
    {
        if (IsLogEnabled())
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        if (IsLogEnabled())
        {
            var message = string.Format(format, args);
            Debug.LogWarning(message);
        }
    }

    /// <summary>
    /// Errors skip the IsLogEnabled check, so they are reported no matter what that gate returns.
    /// </summary>
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
        Debug.LogError(message, context);
    }

    /// <summary>
    /// Formats before logging, so a null format makes string.Format throw ArgumentNullException.
    /// </summary>
    public static void LogErrorFormat(string format, params object[] args)
    {
        var message = string.Format(format, args);
        Debug.LogError(message);
    }
}
