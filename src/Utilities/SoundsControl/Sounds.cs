using System;
using NAudio.Wave;

namespace QuranApp.Utilities.SoundsControl
{
    /// <summary>
    /// Plays one part of a local recitation file (a verse, or a whole sura) for the search
    /// results. Only one part plays at a time.
    /// </summary>
    public static class Sounds
    {
        private static WaveOutEvent waveOutEventObj;
        private static StartEndLoopReader partReader;

        /// <summary>
        /// start and end are the timings_ times in milliseconds; onEnd is called with "stopped"
        /// when the part has been read to its end.
        /// </summary>
        public static void PlaySound(string path, long start, long end, Func<string, int> onEnd)
        {
            StopSound();
            partReader = new StartEndLoopReader(new AudioFileReader(path), TimeSpan.FromMilliseconds(start), TimeSpan.FromMilliseconds(end), false, onEnd);
            waveOutEventObj = new WaveOutEvent();
            waveOutEventObj.Init(partReader);
            waveOutEventObj.Play();
        }

        public static void StopSound()
        {
            if (waveOutEventObj != null)
            {
                waveOutEventObj.Stop();
                waveOutEventObj.Dispose();
                waveOutEventObj = null;
            }
            if (partReader != null)
            {
                partReader.Dispose();
                partReader = null;
            }
        }
    }
}
