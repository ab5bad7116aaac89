// Stand-in for the Speech Platform runtime's synthesizer (Microsoft.Speech.Synthesis), which no
// registry serves and which needs Windows. It hands the speaking on to espeak-ng (Debian package
// espeak-ng): its voices are the installed voices, and the WAV it makes is written to the output
// stream. Only the members that RenraTix calls are here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Microsoft.Speech.Synthesis
{
    public class VoiceInfo
    {
        public string Name { get; internal set; }
    }

    public class InstalledVoice
    {
        public VoiceInfo VoiceInfo { get; internal set; }
    }

    /// <summary>Cancelled is true for a text that SpeakAsyncCancelAll stopped.</summary>
    public class SpeakCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        internal SpeakCompletedEventArgs(bool cancelled) : base(null, cancelled, null) { }
    }

    public class SpeechSynthesizer : IDisposable
    {
        private readonly object m_Lock = new object();
        private System.IO.Stream m_Output;
        private string           m_Voice;
        private int              m_Generation;       // raised by every cancel; a text made under an older one is dropped
        private readonly List<System.Diagnostics.Process> m_Running = new List<System.Diagnostics.Process>();

        /// <summary>-10 to 10 around espeak-ng's 175 words a minute: 87 at -10, 350 at 10.</summary>
        public int Rate { get; set; }

        public event EventHandler<SpeakCompletedEventArgs> SpeakCompleted;

        /// <summary>What espeak-ng --voices=culture lists; the Language column is the voice's Name.</summary>
        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices(CultureInfo culture)
        {
            var voices  = new List<InstalledVoice>();
            var espeak  = Start("--voices=" + culture.Name);
            espeak.StandardInput.Close();
            string[] lines = espeak.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            espeak.WaitForExit();
            for (int i = 1; i < lines.Length; i++)      // the first line holds the column names
            {
                string[] columns = lines[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length > 1) voices.Add(new InstalledVoice { VoiceInfo = new VoiceInfo { Name = columns[1] } });
            }
            return voices.AsReadOnly();
        }

        public void SelectVoice(string name) { m_Voice = name; }

        public void SetOutputToWaveStream(System.IO.Stream audioDestination) { lock (m_Lock) m_Output = audioDestination; }

        public void SetOutputToNull() { lock (m_Lock) m_Output = null; }

        /// <summary>Makes the WAV on a worker thread, writes it to the output set now, then raises SpeakCompleted;
        /// a cancelled text writes nothing and raises it with Cancelled.</summary>
        public void SpeakAsync(string textToSpeak)
        {
            System.IO.Stream output;
            int generation;
            lock (m_Lock) { output = m_Output; generation = m_Generation; }

            string arguments = "-s " + (int)(175 * Math.Pow(2, Rate / 10.0)) + (m_Voice == null ? "" : " -v " + m_Voice);
            var worker = new System.Threading.Thread(() =>
            {
                string file = System.IO.Path.GetTempFileName();
                try
                {
                    var espeak = Start(arguments + " -w \"" + file + "\"");
                    lock (m_Lock) m_Running.Add(espeak);
                    byte[] text = System.Text.Encoding.UTF8.GetBytes(textToSpeak);
                    espeak.StandardInput.BaseStream.Write(text, 0, text.Length);
                    espeak.StandardInput.Close();
                    espeak.WaitForExit();
                    bool cancelled;
                    lock (m_Lock)
                    {
                        m_Running.Remove(espeak);
                        cancelled = generation != m_Generation;
                        if (!cancelled)
                        {
                            if (espeak.ExitCode != 0) return;
                            byte[] wave = System.IO.File.ReadAllBytes(file);
                            if (output != null) output.Write(wave, 0, wave.Length);
                        }
                    }
                    var handler = SpeakCompleted;
                    if (handler != null) handler(this, new SpeakCompletedEventArgs(cancelled));
                }
                finally
                {
                    System.IO.File.Delete(file);
                }
            });
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>Stops every text still being made; none of them is written, and each completes as cancelled.</summary>
        public void SpeakAsyncCancelAll()
        {
            lock (m_Lock)
            {
                m_Generation++;
                foreach (var espeak in m_Running)
                {
                    try { espeak.Kill(); } catch (InvalidOperationException) { }   // it ended already
                }
            }
        }

        private static System.Diagnostics.Process Start(string arguments)
        {
            return System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("espeak-ng", arguments)
            {
                UseShellExecute        = false,
                RedirectStandardInput  = true,
                RedirectStandardOutput = true,
            });
        }

        public void Dispose() { SpeakAsyncCancelAll(); }
    }
}
