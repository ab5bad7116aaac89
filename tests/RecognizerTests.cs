/*
 * xUnit tests that feed typed utterances to a recognizer-side TestSpeech through Microphone and
 * check which value reaches OnRecognizedText, OnProcessInvoke or the focused TextBox. Each test
 * makes its Microphone before its TestSpeech, because the engine reads the standard input that is
 * current when its input is set. The tests cover return types, background groups, SendKey groups,
 * confidence thresholds, searched groups, the thread and visibility rules of RaiseDelegate, and
 * calls made before opening or after closing. Each test ends with Close.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace RenraTix.Tests
{
    public class RecognizerTests
    {
        /// <summary>
        /// Copies the values into a new list, so removals made by the service show up in that
        /// group's list only.
        /// </summary>
        private static SpeechGroup Group(string name, SpeechEnum.E_ProcessType processtype, params SpeechValue[] values)
        {
            return new SpeechGroup { GroupName = name, ProcessType = processtype, SpeechValueList = new List<SpeechValue>(values) };
        }

        [Fact]
        public void EventGroupRaisesTheValueThatReturnTypeAsksFor()
        {
            var microphone = new Microphone();
            var speech     = new TestSpeech(SpeechEnum.E_SpeechType.Recognizer);
            var heard      = new BlockingCollection<object>();
            // The handler receives the recognized value as sender.
            speech.OnRecognizedText += (sender, e) => heard.Add(sender);
            var print = new SpeechValue { Text = "print page", ReturnType = SpeechEnum.E_ReturnType.Object };
            speech.AddRecognizingText(Group("commands", SpeechEnum.E_ProcessType.Event,
                new SpeechValue { Text = "open file" },
                new SpeechValue { Text = "copy file", ReplaceText = "copying" },
                new SpeechValue { Text = "close file", UseReplaceText = true, ReplaceText = "closing" },
                new SpeechValue { Text = "save file", ReturnType = SpeechEnum.E_ReturnType.Code, Code = "S1" },
                print));

            // Each utterance matches its own phrase exactly, with a confidence of 1, so it beats
            // every other phrase.
            microphone.Say("open file", "copy file", "close file", "save file", "print page");

            Assert.Equal("open file", Wait.Next(heard));
            // ReplaceText without UseReplaceText still yields Text.
            Assert.Equal("copy file", Wait.Next(heard));
            Assert.Equal("closing", Wait.Next(heard));
            Assert.Equal("S1", Wait.Next(heard));
            // An Object return type yields the very SpeechValue instance that was added.
            Assert.Same(print, Wait.Next(heard));
            speech.Close();
        }

        [Fact]
        public void BackgroundGroupDoesNotHoldTheRecognitionThread()
        {
            var microphone = new Microphone();
            var speech     = new TestSpeech(SpeechEnum.E_SpeechType.Recognizer);
            var heard      = new BlockingCollection<object>();
            var gate       = new System.Threading.ManualResetEventSlim();
            // The handler blocks on "slow job" until the gate opens, so "quick job" can arrive
            // first only if the background group's event runs off the recognition thread.
            speech.OnRecognizedText += (sender, e) => { if ((string)sender == "slow job") gate.Wait(); heard.Add(sender); };
            speech.AddRecognizingText("quick", SpeechEnum.E_ProcessType.Event, new List<string> { "quick job" });
            var slow = Group("slow", SpeechEnum.E_ProcessType.Event, new SpeechValue { Text = "slow job" });
            slow.IsBackground = true;
            speech.AddRecognizingText(slow);

            microphone.Say("slow job", "quick job");

            Assert.Equal("quick job", Wait.Next(heard));
            gate.Set();
            Assert.Equal("slow job", Wait.Next(heard));
            speech.Close();
        }

        [Fact]
        public void SendKeyGroupTypesIntoTheFocusedWindow()
        {
            var form = new Form { Text = "SendKey" };
            var box  = new TextBox();
            form.Controls.Add(box);
            // Activating the window and focusing the box gives the typed keys a target.
            form.Shown += (sender, e) => { form.Activate(); box.Focus(); };
            Wait.Shown(form);
            Wait.Until(() => (bool)form.Invoke(new System.Func<bool>(() => Form.ActiveForm == form)));   // SendKeys types into the active window only
            var microphone = new Microphone();
            var speech     = new TestSpeech(SpeechEnum.E_SpeechType.Recognizer);
            // The expected text shows that a group built from a plain string list types into the
            // focused window.
            speech.AddRecognizingText("words", new List<string> { "hello" });
            speech.AddRecognizingText(Group("names", SpeechEnum.E_ProcessType.SendKey,
                new SpeechValue { Text = "my name", UseReplaceText = true, ReplaceText = " RenraTix" }));

            microphone.Say("hello", "my name");

            // The box belongs to the UI thread, so its Text is read through Invoke; Until polls
            // every 100 ms, up to 200 times.
            Wait.Until(() => (string)form.Invoke(new System.Func<string>(() => box.Text)) == "hello RenraTix");
            speech.Close();
            form.Invoke(new MethodInvoker(form.Close));
        }

        [Fact]
        public void SearchedGroupIsPreferredAndWeakMatchesAreDropped()
        {
            var microphone = new Microphone();
            var speech     = new TestSpeech(SpeechEnum.E_SpeechType.Recognizer);
            var heard      = new BlockingCollection<object>();
            speech.OnRecognizedText += (sender, e) => heard.Add(sender);
            var words  = Group("words", SpeechEnum.E_ProcessType.Event, new SpeechValue { Text = "double" });
            var clicks = Group("clicks", SpeechEnum.E_ProcessType.Event, new SpeechValue { Text = "double click" });
            words.RecognizedRate  = 0.9f;
            clicks.RecognizedRate = 0.4f;
            speech.AddRecognizingText(words);
            speech.AddRecognizingText(clicks);

            // "doubel" against "double" needs 2 substitutions out of 6 characters, giving 1 - 2/6
            // = 0.67. "double click" scores 1 - 6/12 = 0.5, above its 0.4, yet the test expects
            // nothing from this utterance.
            microphone.Say("doubel", "double");                 // 0.67 is below the group's 0.9
            Assert.Equal("double", Wait.Next(heard));
            // "double" against "double click" needs 6 insertions over 12 characters, giving 1 -
            // 6/12 = 0.5, which passes the 0.4 threshold of clicks.
            speech.Recognizer.SearchingGroupName.Add("clicks");
            microphone.Say("double");                           // the searched group's 0.5 alternate wins
            Assert.Equal("double click", Wait.Next(heard));
            // No group is named "menus".
            speech.Recognizer.SearchingGroupName[0] = "menus";
            microphone.Say("double");                           // no alternate of a searched group: the top one
            Assert.Equal("double", Wait.Next(heard));
            speech.Close();
        }

        [Fact]
        public void RaiseDelegateRunsOnTheControlsThreadAndSkipsAHiddenOne()
        {
            var screen     = Wait.Shown(new Screen());
            var microphone = new Microphone();
            var speech     = new TestSpeech(SpeechEnum.E_SpeechType.Recognizer);
            // The method group binds to Show(object), which matches the delegate;
            // MethodInvoker(screen.Show) further down binds to the parameterless Form.Show.
            speech.OnProcessInvoke = screen.Show;
            speech.AddRecognizingText("commands", SpeechEnum.E_ProcessType.Event, new List<string> { "alpha", "bravo", "charlie" });

            microphone.Say("alpha");
            Assert.Equal("alpha", Wait.Next(screen.Values));
            // Load recorded UiThread, so an equal id shows the value was marshalled to the form's
            // thread.
            Assert.Equal(screen.UiThread, Wait.Next(screen.Threads));
            screen.Invoke(new MethodInvoker(screen.Hide));
            microphone.Say("bravo");
            // ReadLine is called once for "alpha", once for "bravo" and a third time after "bravo"
            // has been handled.
            Wait.Until(() => microphone.Listens == 3);          // bravo is handled once the recognizer listens again
            screen.Invoke(new MethodInvoker(screen.Show));
            microphone.Say("charlie");
            // The next value is "charlie", not "bravo", so the value sent while the screen was
            // hidden was skipped, not queued.
            Assert.Equal("charlie", Wait.Next(screen.Values));
            speech.Close();
            screen.Invoke(new MethodInvoker(screen.Close));
        }

        class Screen : Form
        {
            public readonly BlockingCollection<object> Values  = new BlockingCollection<object>();
            public readonly BlockingCollection<int>    Threads = new BlockingCollection<int>();
            public int UiThread;

            public Screen() { Load += (sender, e) => UiThread = System.Threading.Thread.CurrentThread.ManagedThreadId; }

            public void Show(object value)
            {
                Threads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);
                Values.Add(value);
            }
        }

        [Fact]
        public void CallsBeforeOpenOrAfterCloseAreDroppedAndEmptyTextsRemoved()
        {
            var microphone = new Microphone();
            var speech     = new TestSpeech(SpeechEnum.E_SpeechType.Recognizer);
            var opened     = Group("opened", SpeechEnum.E_ProcessType.Event, new SpeechValue(), new SpeechValue { Text = "alpha" });
            speech.AddRecognizingText(opened);
            // The open service removed the value that had no Text.
            Assert.Single(opened.SpeechValueList);

            speech.Close();
            var closed = Group("closed", SpeechEnum.E_ProcessType.Event, new SpeechValue(), new SpeechValue { Text = "bravo" });
            speech.AddRecognizingText(closed);
            // After Close, the group keeps both values.
            Assert.Equal(2, closed.SpeechValueList.Count);
            Assert.False(speech.CheckSpeechRecognizer());

            // A recognizer built directly and never opened also leaves the group as it is.
            var unopened = new MSSpeechRecognizer(SpeechEnum.E_Language.English);
            unopened.AddRecognizingText(closed);
            Assert.Equal(2, closed.SpeechValueList.Count);

            var speaker = new TestSpeech(SpeechEnum.E_SpeechType.Speaker);
            // A speaker-only service leaves recognition groups untouched.
            speaker.AddRecognizingText(closed);
            Assert.Equal(2, closed.SpeechValueList.Count);
            speaker.Close();
        }
    }
}
