/*
 * Tees text output: each overridden Write sends the text to the underlying StreamWriter first and
 * then the same text to the copy writer, and Flush flushes both in that order.
 */
using System;
using System.IO;

namespace Cytera.Mesa.Util {
    /// <summary>
    /// A StreamWriter over a log stream that also copies everything it writes to a second writer,
    /// such as the console.
    /// </summary>
    public class StreamSplitter : StreamWriter {
        private TextWriter _CopyWriter;

        public StreamSplitter(Stream stream, TextWriter copyWriter) : base(stream) {
            _CopyWriter = copyWriter;
        }

        public override void Write(char value) {
            base.Write(value);
            _CopyWriter.Write(value);
        }

        public override void Write(char[] buffer) {
            base.Write(buffer);
            _CopyWriter.Write(buffer);
        }

        public override void Write(char[] buffer, int index, int count) {
            base.Write(buffer, index, count);
            _CopyWriter.Write(buffer, index, count);
        }

        public override void Write(string value) {
            base.Write(value);
            _CopyWriter.Write(value);
        }

        /// <summary>
        /// Goes through this class's Write so the text reaches both writers; the line end is left
        /// to the base WriteLine().
        /// </summary>
        public override void WriteLine(string value) {
            Write(value);
            WriteLine();
        }

        /// <summary>
        /// Flushes the copy as well, so it keeps pace with the stream.
        /// </summary>
        public override void Flush() {
            base.Flush();
            _CopyWriter.Flush();
        }
    }
}
