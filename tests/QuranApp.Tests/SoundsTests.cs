/*
 * Checks that StartEndLoopReader, wrapped around a WAV file reader, returns only the bytes between
 * a start and an end time and reports the end through its callback once. xUnit builds a new
 * instance per test, so each test gets a fresh one-second file, written by the constructor and
 * deleted by Dispose.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using QuranApp.Utilities;
using Xunit;

namespace QuranApp.Tests
{
    /// <summary>StartEndLoopReader plays only one verse's part of a recitation file.</summary>
    public class SoundsTests : IDisposable
    {
        // 8000 Hz, 16-bit mono: 16000 bytes a second, so 250 ms is byte 4000 and 500 ms byte 8000.
        private readonly string wavPath = Path.Combine(Path.GetTempPath(), "QuranApp.Tests." + Guid.NewGuid() + ".wav");
        private readonly byte[] fileBytes;

        public SoundsTests()
        {
            using (var writer = new WaveFileWriter(wavPath, new WaveFormat(8000, 16, 1)))
            {
                // 8000 samples at 8000 Hz make one second, 16000 bytes, of a repeating ramp rather
                // than silence.
                for (int i = 0; i < 8000; i++)
                {
                    writer.WriteSample((i % 1000) / 1000f);
                }
            }
            using (var reader = new WaveFileReader(wavPath))
            {
                // reader.Length counts only the audio data, so fileBytes holds the samples without
                // the WAV header.
                fileBytes = new byte[reader.Length];
                reader.Read(fileBytes, 0, fileBytes.Length);
            }
        }

        public void Dispose()
        {
            File.Delete(wavPath);
        }

        [Fact]
        public void ReadsOnlyThePartBetweenStartAndEndThenCallsOnEndOnce()
        {
            int ends = 0;
            string endValue = null;
            using (var part = new StartEndLoopReader(new WaveFileReader(wavPath), TimeSpan.FromMilliseconds(250), TimeSpan.FromMilliseconds(500), false, s => { ends++; endValue = s; return 1; }))
            {
                byte[] buffer = new byte[10000];
                int read = part.Read(buffer, 0, buffer.Length);

                // The buffer is larger than the part, so one Read returns all 4000 bytes from 250
                // ms to 500 ms.
                Assert.Equal(4000, read);
                Assert.Equal(fileBytes.Skip(4000).Take(4000), buffer.Take(read));
                Assert.Equal(1, ends);
                Assert.Equal("stopped", endValue);

                // After the end, further reads give 0 and do not call the callback again.
                Assert.Equal(0, part.Read(buffer, 0, buffer.Length));
                Assert.Equal(1, ends);
            }
        }
    }
}
