using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using NAudio.Wave;

namespace QuranApp.Utilities.SoundsControl
{
    /// <summary>
    /// The recitation player behind MediaFoundationPlaybackView. Play reads the addresses of
    /// InputPaths one after another (one per verse); when InputPaths is empty it plays the single
    /// address in InputPath (a page file). The addresses may be local files or web addresses.
    /// </summary>
    public class MediaFoundationPlaybackViewModel
    {
        private WaveOutEvent wavePlayer;
        private MediaFoundationReader reader;
        private List<string> playList = new List<string>();
        private int playIndex;

        public MediaFoundationPlaybackViewModel()
        {
            InputPaths = new List<string>();
            PlayCommand = new DelegateCommand(Play);
            StopCommand = new DelegateCommand(Stop);
        }

        public string InputPath { get; set; }

        public List<string> InputPaths { get; set; }

        public ICommand PlayCommand { get; private set; }

        public ICommand StopCommand { get; private set; }

        private void Play()
        {
            try
            {
                // Play while a recitation is playing changes nothing; the callers stop first.
                if (wavePlayer != null)
                {
                    return;
                }
                playList = InputPaths != null && InputPaths.Count > 0 ? InputPaths.ToList() : new List<string> { InputPath };
                playIndex = 0;
                playFile();
            }
            catch (Exception ex)
            {
                closePlayer();
                Settings.setLog("MediaFoundationPlaybackViewModel Play", ex, Settings.LogTypes.ERROR);
            }
        }

        private void playFile()
        {
            reader = new MediaFoundationReader(playList[playIndex]);
            wavePlayer = new WaveOutEvent();
            wavePlayer.PlaybackStopped += wavePlayer_PlaybackStopped;
            wavePlayer.Init(reader);
            wavePlayer.Play();
        }

        /// <summary>
        /// Raised on the UI thread when a file has played to its end (Stop unsubscribes first),
        /// so the next address of the list starts here.
        /// </summary>
        private void wavePlayer_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            try
            {
                closePlayer();
                if (e.Exception != null)
                {
                    Settings.setLog("MediaFoundationPlaybackViewModel PlaybackStopped", e.Exception, Settings.LogTypes.ERROR);
                    return;
                }
                playIndex++;
                if (playIndex < playList.Count)
                {
                    playFile();
                }
            }
            catch (Exception ex)
            {
                closePlayer();
                Settings.setLog("MediaFoundationPlaybackViewModel PlaybackStopped", ex, Settings.LogTypes.ERROR);
            }
        }

        private void Stop()
        {
            try
            {
                closePlayer();
            }
            catch (Exception ex)
            {
                Settings.setLog("MediaFoundationPlaybackViewModel Stop", ex, Settings.LogTypes.ERROR);
            }
        }

        private void closePlayer()
        {
            if (wavePlayer != null)
            {
                wavePlayer.PlaybackStopped -= wavePlayer_PlaybackStopped;
                wavePlayer.Stop();
                wavePlayer.Dispose();
                wavePlayer = null;
            }
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }

        /// <summary>A command that runs an action, always enabled.</summary>
        private class DelegateCommand : ICommand
        {
            private readonly Action action;

            public DelegateCommand(Action action)
            {
                this.action = action;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                action();
            }
        }
    }
}
