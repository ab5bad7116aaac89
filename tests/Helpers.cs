using System;
using System.Collections.Concurrent;
using System.Windows.Forms;
using RenraTix;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RenraTix.Tests
{
    /// <summary>
    /// The service as a program writes it: it picks its parts in the constructor and hands every
    /// recognized value to OnProcessInvoke on the UI thread of a visible control.
    /// </summary>
    class TestSpeech : SpeechService
    {
        public TestSpeech(SpeechEnum.E_SpeechType speechtype) : base(speechtype)
        {
            CreateInstance(SpeechEnum.E_Language.English);
        }

        public ISpeechRecognizer Recognizer { get { return SpeechRecognizer; } }
        public ISpeechSpeaker    Speaker    { get { return SpeechSpeaker; } }

        protected override void SpeechRecognizer_OnSendingSpeechValue(SpeechValue speechvalue, string groupname)
        {
            base.SpeechRecognizer_OnSendingSpeechValue(speechvalue, groupname);
            RaiseDelegate(OnProcessInvoke, speechvalue, true);
        }
    }

    /// <summary>Standard input as the recognizer's microphone hears it: one utterance a line, on demand.</summary>
    class Microphone : System.IO.TextReader
    {
        private readonly BlockingCollection<string> m_Lines = new BlockingCollection<string>();

        public Microphone() { Console.SetIn(this); }

        public void Say(params string[] lines) { foreach (string line in lines) m_Lines.Add(line); }

        /// <summary>How often the recognizer asked for an utterance: once more when it has handled the last one.</summary>
        public int Listens;

        public override string ReadLine() { System.Threading.Interlocked.Increment(ref Listens); return m_Lines.Take(); }
    }

    static class Wait
    {
        public static T Next<T>(BlockingCollection<T> items)
        {
            T item;
            Xunit.Assert.True(items.TryTake(out item, 20000), "nothing arrived");
            return item;
        }

        /// <summary>Runs the form's message loop on a thread of its own and returns once it is shown.</summary>
        public static T Shown<T>(T form) where T : Form
        {
            var shown = new System.Threading.ManualResetEventSlim();
            form.Shown += (sender, e) => shown.Set();
            var ui = new System.Threading.Thread(() => Application.Run(form)) { IsBackground = true };
            ui.SetApartmentState(System.Threading.ApartmentState.STA);
            ui.Start();
            Xunit.Assert.True(shown.Wait(20000), "the form never showed");
            return form;
        }

        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) System.Threading.Thread.Sleep(100);
            Xunit.Assert.True(condition());
        }
    }
}
