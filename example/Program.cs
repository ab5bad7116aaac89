/*
 * Runs a Windows Forms window that listens for three spoken commands and two dictation phrases,
 * shows the code of a recognized command in a label and speaks that code back. ExampleForm creates
 * ExampleSpeech only after the window is shown, and hands it ShowValue as the delegate that
 * receives each recognized value. Recognition calls the ExampleSpeech override, which passes the
 * value on to the UI thread and then speaks it. Closing the window calls Close on the service.
 */
using System;
using System.Windows.Forms;
using RenraTix;

namespace RenraTix.Example
{
    /// <summary>
    /// 음성인식 및 음성합성 예제 : 명령은 Label 에 보이고 읽어주며, 받아쓰기는 TextBox 에 입력
    /// </summary>
    public class ExampleSpeech : SpeechService
    {
        public ExampleSpeech(SpeechEnum.E_Language language, ProcessInvoke showvalue) : base(SpeechEnum.E_SpeechType.Both)
        {
            try
            {
                // CreateInstance runs before the groups are added: in the tests,
                // AddRecognizingText on a service that has not been opened, or has been closed,
                // leaves the group untouched.
                CreateInstance(language);
                OnProcessInvoke = showvalue;

                // 명령 그룹 : 인식하면 Code 를 돌려줌
                AddRecognizingText(new SpeechGroup
                                   {
                                       GroupName        = "commands",
                                       ProcessType      = SpeechEnum.E_ProcessType.Event,
                                       SpeechValueList  = new System.Collections.Generic.List<SpeechValue>
                                       {
                                           new SpeechValue { Text = "open file",  Code = "File opened", ReturnType = SpeechEnum.E_ReturnType.Code },
                                           new SpeechValue { Text = "close file", Code = "File closed", ReturnType = SpeechEnum.E_ReturnType.Code },
                                           new SpeechValue { Text = "say hello",  Code = "Hello",       ReturnType = SpeechEnum.E_ReturnType.Code },
                                       }
                                   });

                // 받아쓰기 그룹 : 인식하면 포커스 창에 입력 (SendKey)
                AddRecognizingText("dictation", new System.Collections.Generic.List<string> { "good morning", "thank you" });
            }
            catch
            {
                // The rethrow sends a failure out of the form's Shown handler, so the service is
                // not left half built.
                throw;
            }
        }

        // 명령 인식 : UI 스레드의 Label 로 전달하고 읽어줌
        protected override void SpeechRecognizer_OnSendingSpeechValue(SpeechValue speechvalue, string groupname)
        {
            try
            {
                // Recognition arrives on the engine's reading thread, and ShowValue sets a Label,
                // so the value must be passed to the control's UI thread rather than handed over
                // directly.
                RaiseDelegate(OnProcessInvoke, speechvalue, true);
                // All three command values return their Code, so "open file" speaks "File opened";
                // the cast to string relies on that.
                Speak((string)GetValueByReturnType(speechvalue));
            }
            catch
            {
            }
        }
    }

    public class ExampleForm : Form
    {
        /// <summary>
        /// The focused TextBox receives the dictation keystrokes, and the Label shows commands.
        /// </summary>
        private readonly TextBox m_TextBox = new TextBox { Dock = DockStyle.Top };
        private readonly Label   m_Label   = new Label   { Dock = DockStyle.Fill };
        /// <summary>
        /// Stays null until the window has been shown.
        /// </summary>
        private ExampleSpeech    m_Speech;

        public ExampleForm(SpeechEnum.E_Language language)
        {
            Text = "RenraTix speech";
            Controls.Add(m_Label);
            // The Label is added before the TextBox, so the top-docked box takes its strip first
            // and the filled Label gets the rest.
            Controls.Add(m_TextBox);

            // 창이 보인 뒤에 듣기 시작 : SendKeys 는 활성 창에만 입력
            Shown      += (sender, e) => { m_TextBox.Focus(); m_Speech = new ExampleSpeech(language, ShowValue); };
            FormClosed += (sender, e) => m_Speech.Close();
        }

        private void ShowValue(object value)
        {
            m_Label.Text = (string)value;
        }

        /// <summary>
        /// args[0] : English, else Korean
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The check is case-sensitive: "English" selects English, while no argument or
            // "english" selects Korean.
            var language = args.Length > 0 && args[0] == "English" ? SpeechEnum.E_Language.English : SpeechEnum.E_Language.Korean;
            Application.Run(new ExampleForm(language));
        }
    }
}
