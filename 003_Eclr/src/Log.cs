/*
 * Formats log messages and writes them at seven severities. Each public method compares the
 * current level with its own and returns before formatting when the current level is lower, so
 * arguments are formatted only for enabled levels. Here the current level is fixed at Trace, the
 * highest, so every message is written to the console as plain text without its level.
 */
using System;

namespace Eclr
{
  public static class Log
  {
    [Managed]
    public static void Trace(string format, params object[] args)
    {
      // Trace has the highest value, so it passes only when the current level is Trace (8) itself.
      if (GetCurrentLogLevel() < LogLevel.Trace)
      {
        return;
      }

      LogMessage((int)LogLevel.Trace, String.Format(format, args));
    }

    [Managed]
    public static void Debug(string format, params object[] args)
    {
      if (GetCurrentLogLevel() < LogLevel.Debug)
      {
        return;
      }

      LogMessage((int)LogLevel.Debug, String.Format(format, args));
    }

    [Managed]
    public static void Info(string format, params object[] args)
    {
      if (GetCurrentLogLevel() < LogLevel.Info)
      {
        return;
      }

      LogMessage((int)LogLevel.Info, String.Format(format, args));
    }

    [Managed]
    public static void Warning(string format, params object[] args)
    {
      // With the current level at Info (6), Warning (5) passes this check and Debug (7) would
      // return early.
      if (GetCurrentLogLevel() < LogLevel.Warning)
      {
        return;
      }

      LogMessage((int)LogLevel.Warning, String.Format(format, args));
    }

    [Managed]
    public static void Critical(string format, params object[] args)
    {
      if (GetCurrentLogLevel() < LogLevel.Critical)
      {
        return;
      }

      LogMessage((int)LogLevel.Critical, String.Format(format, args));
    }

    [Managed]
    public static void Error(string format, params object[] args)
    {
      if (GetCurrentLogLevel() < LogLevel.Error)
      {
        return;
      }

      LogMessage((int)LogLevel.Error, String.Format(format, args));
    }

    [Managed]
    public static void Fatal(string format, params object[] args)
    {
      if (GetCurrentLogLevel() < LogLevel.Fatal)
      {
        return;
      }

      LogMessage((int)LogLevel.Fatal, String.Format(format, args));
    }

    [Managed]
    private static void LogMessage(int logLevel, string message)
    {
      LogInternal2(logLevel, message);
    }

    [Managed]
    private static LogLevel GetCurrentLogLevel()
    {
      return (LogLevel)GetCurrentLogLevelInternal();
    }

    private unsafe static void LogInternal(int logLevel, byte* message)
    {
    }

    private static void LogInternal2(int logLevel, string message)
    {
      Console.WriteLine(message);
    }

    private static int GetCurrentLogLevelInternal()
    {
      return (int)LogLevel.Trace;
    }

    [Managed]
    private enum LogLevel
    {
      None = 0,
      Off = 1,
      Fatal = 2,
      Error = 3,
      Critical = 4,
      Warning = 5,
      Info = 6,
      Debug = 7,
      Trace = 8,
      All = Trace,
      Default = Info
    }
  }
}
