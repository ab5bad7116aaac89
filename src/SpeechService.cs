/*
 * Abstract base that wraps a speech recognizer and a synthesizer for derived classes. The
 * constructor only records which engines are wanted, so a derived class must call CreateInstance
 * before AddRecognizingText, Speak or Close do anything. Each of those first asks
 * CheckSpeechRecognizer or CheckSpeechSpeaker and returns quietly when the engine is missing,
 * closed or of the other kind. Recognized values come back through
 * SpeechRecognizer_OnSendingSpeechValue, which converts them with GetValueByReturnType and raises
 * OnRecognizedText.
 */
using System;
using System.Windows.Forms;
using RenraTix;

namespace RenraTix
{
    /// <summary>
    /// 음성인식 및 음성합성 DLL 상속 클래스
    /// </summary>
    public abstract class SpeechService
    {
        /// <summary>
        /// Nothing here invokes this field; a derived class can pass it to RaiseDelegate, which
        /// needs the delegate's Target to be a Windows Forms control.
        /// </summary>
        public ProcessInvoke OnProcessInvoke;
        /// <summary>
        /// Raised once for each recognized phrase in an Event group; the sender argument carries
        /// the converted value and the EventArgs is null.
        /// </summary>
        public event EventHandler OnRecognizedText;

        private SpeechService(){}
        /// <summary>
        /// No engine exists yet; CreateInstance reads SpeechType to decide which engines to build.
        /// </summary>
        public SpeechService(SpeechEnum.E_SpeechType speechtype)
        {
            try
            {
                SpeechType  = speechtype;
                Provider    = SpeechEnum.E_Provider.MS;
            }
            catch
            {
                throw;
            }
        }

        public SpeechService(SpeechEnum.E_SpeechType speechtype, SpeechEnum.E_Provider provider)
        {
            try
            {
                SpeechType  = speechtype;
                Provider    = provider;
            }
            catch 
            {
                throw; 
            }
        }

        /// <summary>
        /// Null until CreateInstance builds the matching engine; the public methods reach these
        /// only through the Check methods.
        /// </summary>
        protected ISpeechRecognizer SpeechRecognizer    { get; set; }
        protected ISpeechSpeaker    SpeechSpeaker       { get; set; }

        protected SpeechEnum.E_SpeechType SpeechType { get; set; }
        protected SpeechEnum.E_Provider   Provider   { get; set; }
        protected SpeechEnum.E_Language   Language   { get; set; }

        private void SetMSSpeechRecognizer(SpeechEnum.E_Language languagecode)
        {
            try
            {
                SpeechRecognizer = new MSSpeechRecognizer(languagecode);
                // Open catches its own failures and leaves State false, so a missing audio device
                // shows up as CheckSpeechRecognizer returning false, not as an exception.
                SpeechRecognizer.Open();
                // Phrases recognized before this subscription are dropped, because the recognizer
                // returns early while no handler is attached.
                SpeechRecognizer.OnSendingSpeechValue += new SendingSpeechValueEventHandler(SpeechRecognizer_OnSendingSpeechValue);
            }
            catch
            {
                throw;
            }
        }

        private void SetMSSpeechSpeaker(SpeechEnum.E_Language languagecode)
        {
            try
            {
                SpeechSpeaker = new MSSpeechSpeaker(languagecode);
                SpeechSpeaker.Open();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 인식값 반환형
        /// </summary>
        /// <param name="speechvalue"></param>
        /// <returns></returns>
        protected object GetValueByReturnType(SpeechValue speechvalue)
        {
            try 
            {
                object obj = null;
                // Example: Text "open", UseReplaceText true and ReplaceText "^o" give "^o" for
                // Text, the Code string for Code and the SpeechValue itself for Object.
                switch (speechvalue.ReturnType)
                {
                    case SpeechEnum.E_ReturnType.Text   : obj = speechvalue.UseReplaceText ? speechvalue.ReplaceText : speechvalue.Text; break;
                    case SpeechEnum.E_ReturnType.Code   : obj = speechvalue.Code; break;
                    case SpeechEnum.E_ReturnType.Object : obj = speechvalue; break;
                }

                return obj;
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// (SpeechRecognizer, SpeechSpeaker) : InstanceCreate
        /// </summary>
        /// <param name="language"></param>
        protected void CreateInstance(SpeechEnum.E_Language language)
        {
            // 언어 팩 예외처리
            try
            {
                Language = language;

                switch (SpeechType)
                {
                    case SpeechEnum.E_SpeechType.Recognizer:
                        SetMSSpeechRecognizer(Language);
                        break;
                    case SpeechEnum.E_SpeechType.Speaker:
                        SetMSSpeechSpeaker(Language);
                        break;
                    // The recognizer is built first, so if its constructor throws, no speaker is
                    // created.
                    case SpeechEnum.E_SpeechType.Both:
                        SetMSSpeechRecognizer(Language);
                        SetMSSpeechSpeaker(Language);
                        break;
                }
            }
            catch
            {
                throw ;
            }
        }

        /// <summary>
        /// 델리게이트 일괄 발생 (With \ return value)
        /// </summary>
        /// <param name="method">delegate signature object</param>
        /// <param name="speechvalue">return value ... "object"</param>
        protected void RaiseDelegate(Delegate method, SpeechValue speechvalue)
        {
            try
            {
                RaiseDelegate(method, speechvalue, false);
            }
            catch 
            {
                throw; 
            }   
        }

        /// <summary>
        /// 델리게이트 일괄 발생 (With \ return value) // Visible 속성값에 따른 사용 결정
        /// </summary>
        /// <param name="method">delegate signature object</param>
        /// <param name="speechvalue">return value ... "object"</param>
        /// <param name="usingvisible">Visible 속성값에 따른 사용 결정</param>
        protected void RaiseDelegate(Delegate method, SpeechValue speechvalue, bool usingvisible)
        {
            try
            {
                if (method == null) return;

                // A null or non-control Target makes the cast or the later Invoke throw, and the
                // exception is rethrown to the caller.
                System.Windows.Forms.Control control = (System.Windows.Forms.Control)method.Target;
                // With usingvisible true, a hidden control skips the call instead of queuing it.
                if (usingvisible == true && control.Visible == false) return;
                
                // Control.Invoke runs the delegate on the control's UI thread and waits for it,
                // which matters because results can arrive on a background thread.
                control.Invoke(method, GetValueByReturnType(speechvalue));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 이벤트 일괄 발생
        /// </summary>
        /// <param name="handler">이벤트 핸들러 객체</param>
        /// <param name="speechvalue">return value ... "object"</param>
        protected void RaiseEvent(EventHandler handler, SpeechValue speechvalue)
        {
            try
            {
                if (handler == null) return;

                // Subscribers cast sender to string or SpeechValue according to ReturnType, and
                // handlers run on the caller's thread, which is a new thread when the group sets
                // IsBackground.
                handler(GetValueByReturnType(speechvalue), null);
            }
            catch
            {
                throw;
            }
        }


        // SpeechRecognition ------------ 음성인식 메서드 -----
        
        /// <summary>
        /// 음성 인식 문장 추가
        /// </summary>
        /// <param name="name">변수명</param>
        /// <param name="textlist">인식단어</param>
        public void AddRecognizingText(string name, System.Collections.Generic.List<string> textlist)
        {
            try
            {
                if (CheckSpeechRecognizer() == false) return;

                // This overload registers the group with SendKey handling, so matches are typed
                // into the focused window and never reach OnRecognizedText.
                SpeechRecognizer.AddRecognizingText(name, textlist);
            }
            catch 
            {
                throw; 
            }
        }

        /// <summary>
        /// 음성 인식 문장 추가
        /// </summary>
        /// <param name="name">변수명</param>
        /// <param name="processtype">인식결과처리방식</param>
        /// <param name="textlist">인식단어</param>
        public void AddRecognizingText(string name, SpeechEnum.E_ProcessType processtype, System.Collections.Generic.List<string> textlist)
        {
            try
            {
                if (CheckSpeechRecognizer() == false) return;

                SpeechRecognizer.AddRecognizingText(name, processtype, textlist);
            }
            catch 
            {
                throw; 
            }
        }

        /// <summary>
        /// 음성 인식 추가
        /// </summary>
        /// <param name="speechgrouping">인식그룹클래스</param>
        public void AddRecognizingText(SpeechGroup speechgrouping)
        {
            try
            {
                if (CheckSpeechRecognizer() == false) return;

                // Entries with empty Text are removed from the group's own SpeechValueList before
                // its grammar is loaded.
                SpeechRecognizer.AddRecognizingText(speechgrouping);
            }
            catch 
            {
                throw;
            }
        }

        // SpeechSpeaking ------------ 음성합성 메서드 -----

        /// <summary>
        /// 음성합성
        /// </summary>
        /// <param name="text">음성합성 문장</param>
        public void Speak(string text)
        {
            try
            {
                if (CheckSpeechSpeaker() == false) return;

                // A new call cancels any unfinished speech; empty text is ignored.
                SpeechSpeaker.Speak(text);
            }
            catch 
            {
                throw;   
            }
        }

        // CommonMethod --------------- 공통 메서드 -----
        public void Close()
        {
            try
            {
                // Closing the recognizer also forgets every added group and search group name;
                // CreateInstance must run again to use the service afterwards.
                if (CheckSpeechRecognizer() == true) SpeechRecognizer.Close();
                if (CheckSpeechSpeaker() == true) SpeechSpeaker.Close();
            }
            catch 
            { 
                throw; 
            }
        }

        public bool CheckSpeechRecognizer()
        {
            try
            {
                // The configured SpeechType is checked first, so an engine of the other kind is
                // never used even if assigned.
                if (SpeechType == SpeechEnum.E_SpeechType.Speaker) return false;
                if (SpeechRecognizer == null || SpeechRecognizer.State == false) return false;  // 상태값
                return true;
            }
            catch 
            { 
                throw; 
            }
        }

        public bool CheckSpeechSpeaker()
        {
            try
            {
                if (SpeechType == SpeechEnum.E_SpeechType.Recognizer) return false;
                if (SpeechSpeaker == null || SpeechSpeaker.State == false) return false;        // 상태값
                return true;
            }
            catch 
            { 
                throw; 
            }
        }

        // 음성인식 메세지 발생 .. return SpeechValue
        protected virtual void SpeechRecognizer_OnSendingSpeechValue(SpeechValue speechvalue, string groupname)
        {
            try
            {
                // Exceptions from OnRecognizedText subscribers stop here and never reach the
                // recognizer.
                RaiseEvent(OnRecognizedText, speechvalue);
            }
            catch 
            { 
            }
        }
    }
}
