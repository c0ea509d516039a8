/*
 * Writes log lines to standard error, each stamped with the local time and the level. LogException
 * logs at Error, with the exception's text on the line after the message.
 */
using System;

namespace welleDex.Shared.Common
{
    public enum LogLevelType
    {
        Error
    }

    public class AppLogger
    {
        public static AppLogger Default { get; } = new AppLogger();

        public void Log(LogLevelType level, string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {message}");
        }

        public void LogException(Exception ex, string message)
        {
            Log(LogLevelType.Error, message + Environment.NewLine + ex);
        }
    }
}
