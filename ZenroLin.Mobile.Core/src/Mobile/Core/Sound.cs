using System;
using System.IO;
using System.Media;
using System.Threading;

namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Plays a wave file. Play returns at once; PlaySync returns when the sound has played. Where
    /// the machine has no sound device nothing is played, and playing never waits on a device that
    /// does not answer: PlaySync waits at most the length of the wave data.
    /// </summary>
    public class Sound
    {
        private readonly string fileName;

        public Sound(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// True where a sound device exists: always on Windows, else when /dev/snd has a device.
        /// </summary>
        private static bool HasSoundDevice
        {
            get
            {
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                    return true;
                return Directory.Exists("/dev/snd") && Directory.GetFileSystemEntries("/dev/snd", "pcm*").Length > 0;
            }
        }

        public void Play()
        {
            if (!HasSoundDevice)
                return;

            ThreadPool.QueueUserWorkItem(state => PlayFile());
        }

        public void PlaySync()
        {
            if (!HasSoundDevice)
                return;

            Thread player = new Thread(PlayFile);
            player.IsBackground = true;
            player.Start();
            player.Join(Duration + TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// The playing time of the wave data: data bytes over bytes per second; zero when the file
        /// cannot be read as a wave file.
        /// </summary>
        private TimeSpan Duration
        {
            get
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
                    {
                        reader.BaseStream.Position = 28;
                        int bytesPerSecond = reader.ReadInt32();
                        long dataLength = reader.BaseStream.Length - 44;
                        return bytesPerSecond > 0 ? TimeSpan.FromSeconds((double)dataLength / bytesPerSecond) : TimeSpan.Zero;
                    }
                }
                catch
                {
                    return TimeSpan.Zero;
                }
            }
        }

        private void PlayFile()
        {
            try
            {
                using (SoundPlayer player = new SoundPlayer(fileName))
                {
                    player.PlaySync();
                }
            }
            catch (Exception ex)
            {
                ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
            }
        }
    }
}
