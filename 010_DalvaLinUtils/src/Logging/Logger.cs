/*
 * Provides a named logger that drops entries less severe than its level, formats the rest once and
 * passes the text to each added writer in the order the writers were added. Two writers are
 * defined here: one writes to the Windows event log and one appends timestamped lines to a file. A
 * lock guards the writer list, so adding, logging, flushing and disposing from several threads
 * never touch the list at the same time. Dispose disposes and removes all writers, so later
 * entries reach none until a writer is added again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;

namespace DalvaLin.Logging
{
    /// <summary>
    /// Log levels, most severe first: a logger writes the entries at or above its level.
    /// </summary>
    [DataContract]
    public enum LogEntryType
    {
        /// <summary>
        /// Write drops an entry whose value is greater than the logger's Level. With Level Info
        /// (2), Debug (3) is dropped, while Error, Warning and Info pass.
        /// </summary>
        [EnumMember] Error = 0,
        [EnumMember] Warning = 1,
        [EnumMember] Info = 2,
        [EnumMember] Debug = 3
    }

    public interface ILogWriter : IDisposable
    {
        void Write(string loggerName, LogEntryType type, string message);
        void Flush();
    }

    public static class LogCommon
    {
        /// <summary>
        /// The folder, under the working directory, that holds each job's folder.
        /// </summary>
        public const string MigrationConfigurationDirectory = "jobs";
    }

    public class Logger : IDisposable
    {
        public const string FileSystemMigrationResult = "Migration result: {0} items in total, {1} new, {2} migrated, {3} failed.";

        private readonly List<ILogWriter> writers = new List<ILogWriter>();

        public Logger(string name, LogEntryType level)
        {
            Name = name;
            Level = level;
        }

        public string Name { get; private set; }
        public LogEntryType Level { get; private set; }

        public void AddWriter(ILogWriter writer)
        {
            lock (writers)
                writers.Add(writer);
        }

        /// <summary>
        /// Trace writes at Debug, the same as Debug, so both appear only when Level is Debug.
        /// </summary>
        public void Trace(string format, params object[] args) { Write(LogEntryType.Debug, format, args); }
        public void Debug(string format, params object[] args) { Write(LogEntryType.Debug, format, args); }
        public void Info(string format, params object[] args) { Write(LogEntryType.Info, format, args); }
        public void Warn(string format, params object[] args) { Write(LogEntryType.Warning, format, args); }
        public void Error(string format, params object[] args) { Write(LogEntryType.Error, format, args); }

        /// <summary>
        /// Both overloads pass their text as the format with no arguments, so braces in an
        /// exception's text are written as they are and not read as placeholders.
        /// </summary>
        public void ErrorException(Exception exception)
        {
            Write(LogEntryType.Error, exception.ToString());
        }

        public void ErrorException(string message, Exception exception)
        {
            Write(LogEntryType.Error, message + Environment.NewLine + exception);
        }

        public void Flush()
        {
            lock (writers)
                writers.ForEach(w => w.Flush());
        }

        public void Dispose()
        {
            lock (writers)
            {
                writers.ForEach(w => w.Dispose());
                writers.Clear();
            }
        }

        private void Write(LogEntryType type, string format, params object[] args)
        {
            // The level is checked before formatting, so a dropped entry costs no string.Format
            // call and its bad placeholders never throw.
            if (type > Level)
                return;
            // For example, ("{0} items to migrate.", 5) gives "5 items to migrate.". A placeholder
            // with no matching argument throws FormatException before any writer is called.
            var message = args == null || args.Length == 0 ? format : string.Format(format, args);
            // The lock is held while every writer runs. A slow writer therefore holds up logging
            // on other threads, and a writer that throws stops the writers after it for that
            // entry.
            lock (writers)
                writers.ForEach(w => w.Write(Name, type, message));
        }
    }

    /// <summary>
    /// Writes to the system event log under the given source.
    /// </summary>
    public class EventLogWriter : ILogWriter
    {
        private readonly EventLog eventLog;

        public EventLogWriter(string source, string logName)
        {
            // Registering a new source with CreateEventSource needs administrator rights, so the
            // first run for a source may have to be elevated.
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, logName);
            eventLog = new EventLog(logName) { Source = source };
        }

        public void Write(string loggerName, LogEntryType type, string message)
        {
            // Info and Debug both become Information entries.
            var entryType = type == LogEntryType.Error ? EventLogEntryType.Error
                : type == LogEntryType.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information;
            eventLog.WriteEntry(message, entryType);
        }

        public void Flush() { }

        public void Dispose()
        {
            eventLog.Dispose();
        }
    }

    /// <summary>
    /// Appends timestamped lines to a job's log file.
    /// </summary>
    public class FileLogWriter : ILogWriter
    {
        private readonly StreamWriter writer;

        public FileLogWriter(string fileName)
        {
            // GetFullPath gives a bare file name the working directory as its folder. Without it,
            // GetDirectoryName returns an empty string, and CreateDirectory throws on an empty
            // path.
            var folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(folder);
            // FileMode.Append creates a missing file and writes at its end, and
            // FileShare.ReadWrite lets other processes open the file meanwhile. Lines stay in the
            // StreamWriter's buffer until Flush or Dispose.
            writer = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
        }

        public void Write(string loggerName, LogEntryType type, string message)
        {
            // Each line holds the local time to the millisecond and the level's name, as in
            // [Warning], before the logger name and the message.
            writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, type, loggerName, message);
        }

        public void Flush()
        {
            writer.Flush();
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
