// Python's stdout and stderr, written line by line into the command log.
using System;
using System.IO;
using System.Text;
using Brejc.Common.Tasks;
using Karta.Extensibility;

namespace Maperitive.PythonScripting
{
    /// <summary>
    /// A write-only stream that decodes UTF-8 bytes and sends each complete line to the command log
    /// with the current Level and Indent. Text after the last line break waits in pendingLine until
    /// the next '\n' or Flush. Reading, seeking and length all throw NotSupportedException.
    /// </summary>
    public class MaperitivePythonOutputStream : Stream
    {
        private readonly ICommandLog commandLog;
        private readonly StringBuilder pendingLine = new StringBuilder();
        /// <summary>
        /// The Decoder keeps state between Write calls, so a multi-byte character split across two
        /// writes still decodes. For example, if 'é' (0xC3 0xA9) arrives as 0xC3 in one write and
        /// 0xA9 in the next, the first write yields no character and the second yields 'é'.
        /// </summary>
        private readonly Decoder decoder = Encoding.UTF8.GetDecoder();

        public MaperitivePythonOutputStream(ICommandLog commandLog)
        {
            this.commandLog = commandLog;
        }

        public TaskReportVerbosityLevel Level { get; set; }

        public int Indent { get; set; }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Write and Flush take the same lock. Lines from concurrent writers therefore never
            // interleave character by character, and the decoder state is never changed by two
            // callers at once.
            lock (this.pendingLine)
            {
                char[] chars = new char[this.decoder.GetCharCount(buffer, offset, count)];
                this.decoder.GetChars(buffer, offset, count, chars, 0);
                foreach (char c in chars)
                {
                    // Each '\n' ends a line and every '\r' is dropped. For example, "a\r\nb\n"
                    // logs "a" and "b", and "\n\n" logs two empty lines.
                    if (c == '\n')
                    {
                        this.WritePendingLine();
                    }
                    else if (c != '\r')
                    {
                        this.pendingLine.Append(c);
                    }
                }
            }
        }

        public override void Flush()
        {
            lock (this.pendingLine)
            {
                // Only a non-empty partial line is written, so a Flush right after a line break
                // logs nothing extra. The decoder itself is not flushed, so half of a character
                // stays pending.
                if (this.pendingLine.Length > 0)
                {
                    this.WritePendingLine();
                }
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        private void WritePendingLine()
        {
            this.commandLog.Write(this.Indent, this.Level, this.pendingLine.ToString());
            // Resetting the builder to length 0 starts the next line empty without allocating a
            // new builder.
            this.pendingLine.Length = 0;
        }
    }

    /// <summary>The output the Python engine writes to: normal output and errors, both into the command log.</summary>
    public class MaperitivePythonOutput : IPythonOutput
    {
        private readonly MaperitivePythonOutputStream outputStream;
        private readonly MaperitivePythonOutputStream errorStream;

        /// <summary>
        /// The given output stream has its Level forced to Normal, whatever it was before. The
        /// error stream is created here on the same log at Error level, with the default Indent of
        /// 0.
        /// </summary>
        public MaperitivePythonOutput(MaperitivePythonOutputStream outputStream, ICommandLog commandLog)
        {
            this.outputStream = outputStream;
            this.outputStream.Level = TaskReportVerbosityLevel.Normal;
            this.errorStream = new MaperitivePythonOutputStream(commandLog) { Level = TaskReportVerbosityLevel.Error };
        }

        public Stream OutputStream
        {
            get { return this.outputStream; }
        }

        public Stream ErrorStream
        {
            get { return this.errorStream; }
        }

        /// <summary>
        /// Pushes out any unterminated last line of both streams. Without this, text printed
        /// without a final newline would never reach the log.
        /// </summary>
        public void Flush()
        {
            this.outputStream.Flush();
            this.errorStream.Flush();
        }
    }
}
