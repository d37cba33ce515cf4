// Stand-in for the Unity engine's Debug and LogType: messages go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>The engine's logger object; only its on/off switch is used.</summary>
    public sealed class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        public static void LogException(Exception exception)
        {
            if (!unityLogger.logEnabled) return;
            var text = exception.GetType().FullName + ": " + exception.Message;
            Console.Error.WriteLine(text);
            Application.RaiseLog(text, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            if (!unityLogger.logEnabled) return;
            var text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Log: Console.WriteLine(text); break;
                case LogType.Warning: Console.WriteLine("Warning: " + text); break;
                default: Console.Error.WriteLine("Error: " + text); break;
            }
            Application.RaiseLog(text, null, type);
        }
    }
}
