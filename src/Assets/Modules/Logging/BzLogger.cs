/*
 * Copies Unity's log output into one file per run under persistentDataPath/logs. Initialize acts
 * only once: it prunes old log files, opens a new BzLoggerFile and subscribes to
 * Application.logMessageReceived, and each message is then stamped and appended. Release
 * unsubscribes and closes the file. BzLoggerFile wraps an appending StreamWriter and does nothing
 * on each call when the file could not be opened.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Assets.Modules.Logging
{
    public class BzLogger
    {
        private static BzLogger _instance;

        private bool _isInitialized;
        private BzLoggerFile _bzLogger;

        private BzLogger()
        {
        }

        public static BzLogger Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BzLogger();
                }
                return _instance;
            }
        }

        public void Initialize(bool writeLogs = true)
        {
            if (_isInitialized)
                return;
            _isInitialized = true;

            try
            {
                // Files are ordered newest first by creation time, and all but five are deleted,
                // so up to five older logs remain beside the new one; any error, such as a missing
                // folder, skips the pruning.
                var files = Directory.GetFiles(GetDirectoryPath())
                    .Select(f => new FileInfo(Path.Combine(GetDirectoryPath(), f)))
                    .OrderByDescending(f => f.CreationTimeUtc)
                    .Skip(5)
                    .ToList();

                foreach (var fileInfo in files)
                {
                    File.Delete(fileInfo.FullName);
                }
            }
            catch
            {
                //ignored
            }

            // With writeLogs false the method only prunes, and no messages are captured.
            if (writeLogs)
            {
                _bzLogger = new BzLoggerFile(GetNextFileName());
                Application.logMessageReceived += HandleMessageReceived;
            }
        }

        private void HandleMessageReceived(string condition, string stacktrace, LogType type)
        {
            // Each entry is a UTC timestamp in the "u" format and the message. For errors,
            // exceptions and warnings it also holds the stack trace, with leading and trailing
            // line breaks cut.
            var message = DateTime.UtcNow.ToString("u") + ": " + condition +
                          (type == LogType.Error || type == LogType.Exception || type == LogType.Warning ?
                              Environment.NewLine + stacktrace.Trim('\n', '\r') :
                              string.Empty)
                        + Environment.NewLine;

            if (_bzLogger == null)
                return;

            _bzLogger.Write(message);
        }

        public void Release()
        {
            // Unsubscribing first stops messages from reaching the writer after it is disposed.
            // Initialize stays marked as done, so a later call does not reopen logging.
            Application.logMessageReceived -= HandleMessageReceived;

            if (_bzLogger == null)
                return;

            _bzLogger.Dispose();
        }

        private string GetNextFileName()
        {
            // For UtcNow the "O" timestamp with '.', ':' and '-' turned into '_' leaves only
            // digits, 'T', 'Z' and underscores in the name.
            var fileName = DateTime.UtcNow.ToString("O").Replace('.', '_').Replace(':', '_').Replace('-', '_') + ".log";
            return Path.Combine(GetDirectoryPath(), fileName);
        }

        private string GetDirectoryPath()
        {
            return Path.Combine(Application.persistentDataPath, "logs");
        }
    }

    public class BzLoggerFile : IDisposable
    {
        private StreamWriter _writer;
        private string _fileName;

        public BzLoggerFile(string fileName)
        {
            _fileName = fileName;
            // If creating the folder or file throws, _writer stays null and Write, Size and
            // Dispose do nothing.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
                _writer = new StreamWriter(_fileName, true);
                if (_writer != null)
                {
                    // AutoFlush sends each entry to the file as it is logged instead of holding it
                    // in the buffer.
                    _writer.AutoFlush = true;
                }
            }
            catch (Exception e)
            {
            }
        }

        public void Write(string message)
        {
            if (_writer == null)
                return;

            _writer.Write(message);
        }

        /// <summary>
        /// Size reports 0 when no file is open.
        /// </summary>
        public long Size { get { return _writer != null ? _writer.BaseStream.Length : 0; } }

        public void Dispose()
        {
            if (_writer == null)
                return;

            _writer.Dispose();
        }
    }
}
