// Stand-in for System.Speech.Synthesis (Windows SAPI): speaks through Debian's espeak-ng.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace System.Speech.Synthesis
{
    public class Prompt
    {
        public Prompt(string textToSpeak)
        {
            Text = textToSpeak;
        }

        internal string Text { get; }
    }

    public class SpeechSynthesizer : IDisposable
    {
        private string _waveFile;

        /// <summary>-10..10, 0 is the normal rate (SAPI: +10 is three times as fast, -10 a third).</summary>
        public int Rate { get; set; }

        /// <summary>0..100.</summary>
        public int Volume { get; set; } = 100;

        public void SetOutputToWaveFile(string path)
        {
            _waveFile = path;
        }

        /// <summary>
        /// Runs espeak-ng and waits for it: writes the WAV file if one is set, else plays on the audio device.
        /// Text with Chinese characters is read with the Mandarin voice.
        /// </summary>
        public void Speak(Prompt prompt)
        {
            var info = new ProcessStartInfo("espeak-ng")
            {
                RedirectStandardInput = true,
                RedirectStandardError = true,
                StandardInputEncoding = new UTF8Encoding(false),
                UseShellExecute = false
            };
            if (_waveFile != null)
            {
                info.ArgumentList.Add("-w");
                info.ArgumentList.Add(_waveFile);
            }
            if (prompt.Text.Any(c => c >= '\u4e00' && c <= '\u9fff'))
            {
                info.ArgumentList.Add("-v");
                info.ArgumentList.Add("cmn");
            }
            double speed = 175 * Math.Pow(3, Math.Clamp(Rate, -10, 10) / 10.0);
            info.ArgumentList.Add("-s");
            info.ArgumentList.Add(((int)Math.Clamp(speed, 80, 450)).ToString());
            info.ArgumentList.Add("-a");
            info.ArgumentList.Add(Math.Clamp(Volume, 0, 100).ToString());
            info.ArgumentList.Add("--stdin");
            using (var process = Process.Start(info))
            {
                process.StandardInput.Write(prompt.Text);
                process.StandardInput.Close();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("espeak-ng failed: " + error);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
