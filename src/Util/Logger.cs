/*
 * Sends console output, console errors and Debug output into one log file and trims older log
 * files. Init builds the single static instance, closing any previous one first. The private
 * constructor opens the file, routes Console.Out and Console.Error through a StreamSplitter over
 * the file stream and the original console writer, and adds a trace listener on the same stream.
 * It then deletes surplus files matching the name pattern. Close releases the file and the
 * listener, and the finalizer calls it while swallowing any exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Cytera.Mesa.Util {
    public class Logger {
        #region Singleton Work

        private static Logger __Instance;

        /// <summary>
        /// The old logger is closed before the new one is built, so its file is released and the
        /// same path can be opened again.
        /// </summary>
        public static void Init(string logFilePath, int maxLogFiles, string logFileNamePattern) {
            if (__Instance != null) __Instance.Close();
            __Instance = new Logger(logFilePath, maxLogFiles, logFileNamePattern);
        }

        #endregion

        /// <summary>
        /// Captured when the type initializes, before any Logger calls Console.SetOut, so it keeps
        /// the original console writer after output is redirected.
        /// </summary>
        private static readonly TextWriter ConsoleOut = Console.Out;

        #region Fields

        private Stream _LogFileStream;

        private StreamWriter _LogFileStreamWriter;

        private TextWriterTraceListener _LogFileDebugTraceListener;

        #endregion

        #region Constructors

        private Logger(string logFilePath, int maxLogFiles, string logFileNamePattern) {
            FileInfo logFileInfo = new FileInfo(logFilePath);

            DirectoryInfo logFileDirectoryInfo = logFileInfo.Directory;
            // The directory is created if missing, so a first run into a new folder can still open
            // the file.
            if (!logFileDirectoryInfo.Exists) logFileDirectoryInfo.Create();

            // A fresh FileInfo reads the file's state after the directory exists.
            logFileInfo = new FileInfo(logFilePath);

            FileMode fileMode = FileMode.Create;
            // An existing log is appended to rather than overwritten.
            if (logFileInfo.Exists) fileMode = FileMode.Append;

            _LogFileStream = new FileStream(logFileInfo.FullName, fileMode);
            _LogFileStreamWriter = new StreamSplitter(_LogFileStream, ConsoleOut);
            // AutoFlush pushes each console write through at once, so the file stays current.
            _LogFileStreamWriter.AutoFlush = true;

            Console.SetOut(_LogFileStreamWriter);
            Console.SetError(_LogFileStreamWriter);

            // Shares the file stream with the console writer, so trace lines and console lines
            // interleave in one file.
            _LogFileDebugTraceListener = new DebugTextWriterTraceListener(_LogFileStream);

            Debug.Listeners.Add(_LogFileDebugTraceListener);

            Debug.AutoFlush = true;

            RemoveOldFiles(logFileDirectoryInfo, logFileNamePattern, maxLogFiles);
        }

        #endregion

        ~Logger() {
            try {
                Close();
            } catch {
                //Log file already locked, log probably already copied
            }
        }

        #region Methods

        public void Close() {
            _LogFileStream.Close();
            Debug.Listeners.Remove(_LogFileDebugTraceListener);
        }

        #endregion

        private void RemoveOldFiles(DirectoryInfo directory, string logFileNamePattern, int maxFiles) {
            FileInfo[] files = directory.GetFiles(logFileNamePattern);

            Array.Sort(files, new FileComparer());

            // Files are deleted in name order, from the first, until maxFiles remain. For example,
            // 7 matches with maxFiles 5 delete the first 2 names, and 5 or fewer matches delete
            // none. A failed delete is reported to the console and the loop goes on.
            for (int i = 0; i < files.Length - maxFiles; i++) {
                try {
                    files[i].Delete();
                } catch (Exception e) {
                    lock (new object()) {
                        Console.WriteLine("Error removing old log file: " + e.Message);
                        Console.WriteLine(e.StackTrace);
                    }
                }
            }
        }


        /// <summary>
        /// Writes each trace line to the log file, after first writing the current indent padding
        /// to the listener named Default that was present at construction.
        /// </summary>
        private class DebugTextWriterTraceListener : TextWriterTraceListener {
            private TraceListener _OutputWindow;

            private string _PadBuffer;
            private int _LastIndentLevel;
            private bool _DoPrepend = true;

            public DebugTextWriterTraceListener(Stream stream) : base(stream) {
                _OutputWindow = Debug.Listeners["Default"];
            }

            #region TraceLister Overrides

            public override void WriteLine(object o) {
                // Prepend is paired with EnablePrepend so the padding is written once per
                // WriteLine call.
                Prepend();
                base.WriteLine(o);
                EnablePrepend();
            }

            public override void WriteLine(object o, string category) {
                Prepend();
                base.WriteLine(o, category);
                EnablePrepend();
            }


            public override void WriteLine(string message) {
                Prepend();
                base.WriteLine(message);
                EnablePrepend();
            }

            public override void WriteLine(string message, string category) {
                Prepend();
                base.WriteLine(message, category);
                EnablePrepend();
            }

            #endregion

            #region Helper Methods

            private void Prepend() {
                if (!_DoPrepend) return;

                //Write the indent without a prepend
                bool needIndent = this.NeedIndent;
                // NeedIndent and Debug.IndentLevel are set aside, cleared and then put back,
                // leaving both as they were.
                this.NeedIndent = false;
                int indentLevel = Debug.IndentLevel;
                Debug.IndentLevel = 0;
                string name = Thread.CurrentThread.Name;
                this.NeedIndent = needIndent;
                Debug.IndentLevel = indentLevel;

                _OutputWindow.Write(GetPadBuffer());

                _DoPrepend = false;
            }

            private string GetPadBuffer() {
                int currentIndentLevel = Debug.IndentLevel;

                // Rebuilt only when the indent level differs from the one it was last built for.
                // For example, level 2 with IndentSize 4 gives 8 spaces, reused until the level
                // changes.
                if (_PadBuffer == null ||
                    currentIndentLevel != _LastIndentLevel) {
                    //need new pad buffer
                    StringBuilder padBuffer = new StringBuilder(currentIndentLevel * Debug.IndentSize);

                    for (int indentLevel = 0; indentLevel < currentIndentLevel; indentLevel++) {
                        for (int indentSpace = 0; indentSpace < Debug.IndentSize; indentSpace++) {
                            padBuffer.Append(' ');
                        }
                    }

                    _PadBuffer = padBuffer.ToString();
                    _LastIndentLevel = currentIndentLevel;
                }

                return _PadBuffer;
            }

            private void EnablePrepend() {
                _DoPrepend = true;
            }

            #endregion
        }

        private class FileComparer : System.Collections.IComparer {
            #region IComparer Members

            /// <summary>
            /// Compares by Name with string.CompareTo, which is culture-sensitive; both arguments
            /// are assumed to be FileInfo.
            /// </summary>
            public int Compare(object x, object y) {
                FileInfo file1 = x as FileInfo;
                FileInfo file2 = y as FileInfo;

                return file1.Name.CompareTo(file2.Name);
            }

            #endregion
        }
    }
}
