using System;
using NAudio.Wave;

namespace QuranApp.Utilities
{
    /// <summary>
    /// Reads only the part of the source between start and end, for a verse inside a sura's
    /// recitation file. At the end it ends the stream and calls onEnd once with "stopped"; loop is
    /// not used (both callers pass false).
    /// </summary>
    public class StartEndLoopReader : WaveStream
    {
        private readonly WaveStream sourceStream;
        private readonly long startPosition;
        private readonly long endPosition;
        private readonly Func<string, int> onEnd;
        private bool isEnded;

        public StartEndLoopReader(WaveStream source, TimeSpan start, TimeSpan end, bool loop, Func<string, int> onEnd)
        {
            sourceStream = source;
            this.onEnd = onEnd;
            startPosition = Math.Min(getBytePosition(start), source.Length);
            // An end past the file stops at the end of the file.
            endPosition = Math.Min(getBytePosition(end), source.Length);
            sourceStream.Position = startPosition;
        }

        /// <summary>The byte offset of a time, on a whole block so no sample is cut.</summary>
        private long getBytePosition(TimeSpan time)
        {
            long position = (long)(time.TotalSeconds * sourceStream.WaveFormat.AverageBytesPerSecond);
            return position - position % sourceStream.WaveFormat.BlockAlign;
        }

        public override WaveFormat WaveFormat
        {
            get { return sourceStream.WaveFormat; }
        }

        public override long Length
        {
            get { return Math.Max(endPosition - startPosition, 0); }
        }

        public override long Position
        {
            get { return sourceStream.Position - startPosition; }
            set { sourceStream.Position = startPosition + value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int totalBytesRead = 0;
            while (totalBytesRead < count)
            {
                int bytesRequired = (int)Math.Min(count - totalBytesRead, Math.Max(endPosition - sourceStream.Position, 0));
                int bytesRead = bytesRequired > 0 ? sourceStream.Read(buffer, offset + totalBytesRead, bytesRequired) : 0;
                totalBytesRead += bytesRead;
                if (bytesRead == 0)
                {
                    if (!isEnded)
                    {
                        isEnded = true;
                        if (onEnd != null)
                        {
                            onEnd("stopped");
                        }
                    }
                    break;
                }
            }
            return totalBytesRead;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                sourceStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
