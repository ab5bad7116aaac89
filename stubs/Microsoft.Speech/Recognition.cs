// Stand-in for the Speech Platform runtime's recognizer (Microsoft.Speech.Recognition), which no
// registry serves and which needs Windows. No acoustic engine and no microphone: standard input is
// the microphone, one utterance a line, and each utterance is scored against every loaded phrase
// by edit distance. Only the members that RenraTix calls are here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Microsoft.Speech.Recognition
{
    public enum RecognizeMode { Multiple }

    public class Choices
    {
        internal readonly List<string> Phrases = new List<string>();

        public Choices() { }
        public Choices(params string[] phrases) { Phrases.AddRange(phrases); }

        public void Add(string phrase) { Phrases.Add(phrase); }
    }

    public class GrammarBuilder
    {
        internal readonly List<string> Phrases = new List<string>();

        public CultureInfo Culture { get; set; }

        public void Append(Choices alternateChoices) { Phrases.AddRange(alternateChoices.Phrases); }
    }

    public class Grammar
    {
        internal readonly List<string> Phrases;

        public Grammar(GrammarBuilder builder) { Phrases = new List<string>(builder.Phrases); }

        public string Name { get; set; }
    }

    public class RecognizedPhrase
    {
        public string  Text       { get; internal set; }
        public float   Confidence { get; internal set; }
        public Grammar Grammar    { get; internal set; }
    }

    /// <summary>The top alternate, with every alternate the utterance had.</summary>
    public class RecognitionResult : RecognizedPhrase
    {
        public ReadOnlyCollection<RecognizedPhrase> Alternates { get; internal set; }
    }

    public class SpeechRecognizedEventArgs : EventArgs
    {
        public RecognitionResult Result { get; internal set; }
    }

    public class SpeechRecognitionEngine : IDisposable
    {
        private readonly List<Grammar> m_Grammars = new List<Grammar>();
        private System.IO.TextReader   m_Input;
        private volatile bool          m_Disposed;

        public SpeechRecognitionEngine(CultureInfo culture) { }

        public int MaxAlternates { get; set; }

        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognized;

        public void LoadGrammar(Grammar grammar)
        {
            lock (m_Grammars) m_Grammars.Add(grammar);
        }

        /// <summary>The microphone is the process's standard input as it is now.</summary>
        public void SetInputToDefaultAudioDevice() { m_Input = Console.In; }

        /// <summary>Listens on a background thread, one utterance a line, until the input ends or the engine is disposed.</summary>
        public void RecognizeAsync(RecognizeMode mode)
        {
            var input  = m_Input;
            var reader = new System.Threading.Thread(() =>
            {
                string line;
                while (!m_Disposed && (line = input.ReadLine()) != null)
                {
                    if (!m_Disposed) Recognize(line);
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        private void Recognize(string utterance)
        {
            var alternates = new List<RecognizedPhrase>();
            string heard   = utterance.ToLowerInvariant();
            lock (m_Grammars)
            {
                foreach (Grammar grammar in m_Grammars)
                    foreach (string phrase in grammar.Phrases)
                    {
                        float confidence = 1f - (float)Distance(heard, phrase.ToLowerInvariant()) / Math.Max(1, Math.Max(utterance.Length, phrase.Length));
                        if (confidence > 0) alternates.Add(new RecognizedPhrase { Text = phrase, Confidence = confidence, Grammar = grammar });
                    }
            }

            // Best first; equal scores keep the order in which their grammars were loaded.
            var ordered = alternates.OrderByDescending(P => P.Confidence).Take(MaxAlternates).ToList();
            if (ordered.Count == 0) return;

            var result = new RecognitionResult { Text = ordered[0].Text, Confidence = ordered[0].Confidence, Grammar = ordered[0].Grammar, Alternates = ordered.AsReadOnly() };
            var handler = SpeechRecognized;
            if (handler != null) handler(this, new SpeechRecognizedEventArgs { Result = result });
        }

        /// <summary>Levenshtein distance: insertions, deletions and substitutions of one character.</summary>
        private static int Distance(string a, string b)
        {
            var row = new int[b.Length + 1];
            for (int j = 0; j <= b.Length; j++) row[j] = j;
            for (int i = 1; i <= a.Length; i++)
            {
                int diagonal = row[0];
                row[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int above = row[j];
                    row[j] = Math.Min(Math.Min(row[j] + 1, row[j - 1] + 1), diagonal + (a[i - 1] == b[j - 1] ? 0 : 1));
                    diagonal = above;
                }
            }
            return row[b.Length];
        }

        public void Dispose() { m_Disposed = true; }
    }
}
