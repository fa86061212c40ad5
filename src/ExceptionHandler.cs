using System;
using UnityEngine;

/// <summary>
/// Reports unhandled errors of the game loop through OnError, from Init until Disable. The engine
/// tells of each error through EngineLoop.UnhandledException (message and stack trace).
/// </summary>
public static class ExceptionHandler
{
    public static event Action OnError;

    private static bool listening;

    public static void Init()
    {
        if (listening)
        {
            return;
        }
        EngineLoop.UnhandledException += HandleException;
        listening = true;
    }

    /// <summary>
    /// Later errors are no longer reported, until Init is called again.
    /// </summary>
    public static void Disable()
    {
        EngineLoop.UnhandledException -= HandleException;
        listening = false;
    }

    private static void HandleException(string message, string stackTrace)
    {
        if (OnError != null)
        {
            OnError();
        }
    }
}
