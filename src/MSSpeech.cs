using System;
using RenraTix;

namespace RenraTix
{
    // 음성인식/음성합성 라이브러리 - Microsoft
    // reference "Microsoft.Speech"


    /// <summary>
    /// Microsoft 공통클래스
    /// </summary>
    public abstract class MSSpeechBase
    {
        /// <summary>
        /// Hidden so every subclass must pick a language, which guarantees SelectedCultureInfo is
        /// set before Open runs.
        /// </summary>
        private MSSpeechBase() { }
        public MSSpeechBase(SpeechEnum.E_Language languagecode)
        {
            // 언어팩 초기화 예외사항 처리
            try
            {
                SetCultureInfo(languagecode);
            }
            catch
            {
                throw;
            }
        }

        // Microsoft 지역화 API
        protected System.Globalization.CultureInfo SelectedCultureInfo { get; set; }
        protected void SetCultureInfo(SpeechEnum.E_Language languagecode)
        {
            // 언어팩 초기화 예외사항 처리
            try
            {
                switch (languagecode)
                {
                    // Any language other than English falls through to ko-KR, so a new enum member
                    // silently gets Korean.
                    case SpeechEnum.E_Language.English: SelectedCultureInfo = new System.Globalization.CultureInfo("en-US"); break;
                    default: SelectedCultureInfo = new System.Globalization.CultureInfo("ko-KR"); break;
                }
            }
            catch
            {
                throw;
            }
        }
    }



    /// <summary>
    /// Microsoft 음성인식
    /// </summary>
    public class MSSpeechRecognizer : MSSpeechBase, ISpeechRecognizer
    {
        private Microsoft.Speech.Recognition.SpeechRecognitionEngine m_SpeechRecognitionEngine;
        private System.Collections.Generic.List<SpeechGroup>         m_SpeechGroupList;
        private bool m_State;

        /// <summary>
        /// 이벤트 대기자
        /// </summary>
        private SendingSpeechValueEventHandler OnSendingSpeechValueEvent;

        public MSSpeechRecognizer(SpeechEnum.E_Language languagecode) : base(languagecode) 
        {
            // 인식 객체 초기화 예외사항 처리
            try
            {
                m_SpeechGroupList     = new System.Collections.Generic.List<SpeechGroup>();
                SearchingGroupName    = new System.Collections.Generic.List<string>();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 객체 상태
        /// </summary>
        public bool State { get { return m_State; } }

        /// <summary>
        /// 검색 그룹명
        /// </summary>
        public System.Collections.Generic.List<string> SearchingGroupName { get; set; }

        /// <summary>
        /// 이벤트 대기자
        /// </summary>
        public event SendingSpeechValueEventHandler OnSendingSpeechValue
        {
            add     { OnSendingSpeechValueEvent += value; }
            remove  { OnSendingSpeechValueEvent -= value; }
        }

        /// <summary>
        /// 객체 초기화
        /// </summary>
        public void Open()
        {
            // 초기화 과정에 대한 전체 예외처리

            try
            {
                // Open stays a no-op with State false if the culture was never set.
                if (SelectedCultureInfo == null) return;    // 언어팩 초기화 실패시 리턴

                // Disposes any earlier engine and drops its groups and search names, so reopening
                // starts from an empty grammar set.
                Close();                                    // 인식엔진 초기화 예외처리

                SetSpeechRecognitionEngine();               // 객체 초기화
                m_State = true;                             // 객체 상태
            }
            catch
            {
                // Any failure, such as no microphone or no recognizer for the culture, leaves
                // State false; every AddRecognizingText then returns without loading anything.
                m_State = false;                            // 객체 상태
            }
        }

        /// <summary>
        /// 객체 종료
        /// </summary>
        public void Close()
        {
            try
            {
                m_State = false;                            // 객체 상태

                // With no engine there is nothing to dispose, so groups and SearchingGroupName are
                // left as they were.
                if (m_SpeechRecognitionEngine == null) return;

                // 음성 인식 객체 초기화
                m_SpeechRecognitionEngine.Dispose();

                // 음성 인식 그룹 초기화
                m_SpeechGroupList.Clear();

                // 검색관련 초기화
                SearchingGroupName.Clear();

                // 음성 인식 엔진 예외처리
                m_SpeechRecognitionEngine = null;
            }
            catch 
            {
            }
        }

        // 음성 데이터 추가(Speech Text) ****************************************************

        /// <summary>
        /// 음성 데이터 추가
        /// </summary>
        /// <param name="name">그룹명</param>
        /// <param name="textlist">음성데이터</param>
        public void AddRecognizingText(string name, System.Collections.Generic.List<string> textlist)
        {
            try
            {
                AddRecognizingText(name, SpeechEnum.E_ProcessType.SendKey, textlist);
            }
            catch 
            { 
                throw; 
            }
        }

        /// <summary>
        /// 음성 데이터 추가
        /// </summary>
        /// <param name="name">그룹명</param>
        /// <param name="processtype">음성인식처리 방식</param>
        /// <param name="textlist">음성데이터</param>
        public void AddRecognizingText(string name, SpeechEnum.E_ProcessType processtype, System.Collections.Generic.List<string> textlist)
        {
            try
            {
                AddRecognizingText(name, processtype, SpeechEnum.E_ReturnType.Text, textlist);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 음성 데이터 추가
        /// </summary>
        /// <param name="name">그룹명</param>
        /// <param name="processtype">음성인식처리 방식</param>
        /// <param name="textlist">음성데이터</param>
        public void AddRecognizingText(string name, SpeechEnum.E_ProcessType processtype, SpeechEnum.E_ReturnType returntype, System.Collections.Generic.List<string> textlist)
        {
            try
            {
                System.Collections.Generic.List<SpeechValue> speechValueList = new System.Collections.Generic.List<SpeechValue>();
                // Each string becomes a SpeechValue with that one ReturnType; Code and ReplaceText
                // stay empty.
                textlist.ForEach(P => speechValueList.Add(new SpeechValue { Text = P, ReturnType = returntype }));
                AddRecognizingText(name, processtype, speechValueList);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 음성 데이터 추가
        /// </summary>
        /// <param name="name">그룹명</param>
        /// <param name="processtype">표준처리 방식</param>
        /// <param name="speechvaluelist">음성데이터 리스트</param>
        public void AddRecognizingText(string name, SpeechEnum.E_ProcessType processtype, System.Collections.Generic.List<SpeechValue> speechvaluelist)
        {
            try
            {
                // Calls made before Open succeeds, or after Close, are dropped without an error.
                if (State == false) return;     // 객체 상태

                AddRecognizingText(new SpeechGroup
                                   {
                                       GroupName    = name, 
                                       ProcessType  = processtype, 
                                       SpeechValueList  = speechvaluelist
                                   }
                );
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 음성 데이터 추가
        /// </summary>
        /// <param name="speechgroup"></param>
        public void AddRecognizingText(SpeechGroup speechgroup)
        {
            // 음성데이터 추가 가능한 예외처리

            try
            {
                if (State == false) return;     // 객체 상태

                // 음성데이터 추가
                var choices = new Microsoft.Speech.Recognition.Choices();

                // Empty texts are removed from the caller's own list, not a copy, because Choices
                // rejects empty phrases.
                speechgroup.SpeechValueList.RemoveAll(P => string.IsNullOrEmpty(P.Text));
                speechgroup.SpeechValueList.ForEach(P => choices.Add(P.Text));

                var grammarBuilder = new Microsoft.Speech.Recognition.GrammarBuilder { Culture = SelectedCultureInfo };
                grammarBuilder.Append(choices);

                // The grammar Name is the GroupName, and recognition maps a result back to its
                // group by that name, so duplicate group names resolve to the first group added.
                m_SpeechRecognitionEngine.LoadGrammar(new Microsoft.Speech.Recognition.Grammar(grammarBuilder) { Name = speechgroup.GroupName });
                // Add the group only after LoadGrammar succeeds so the list never holds a group
                // the engine lacks.
                m_SpeechGroupList.Add(speechgroup);
            }
            catch
            {
                throw;
            }
        }

        // 음성 데이터 추가(Speech Text) ****************************************************


        /// <summary>
        /// 음성인식 엔진 초기화
        /// </summary>
        private void SetSpeechRecognitionEngine()
        {
            try
            {
                m_SpeechRecognitionEngine = new Microsoft.Speech.Recognition.SpeechRecognitionEngine(SelectedCultureInfo);
                // Up to three alternates are kept so SearchingRecognizedPhrase can prefer one from
                // a searched group over the top result.
                m_SpeechRecognitionEngine.MaxAlternates = 3;                // 최대 인식값
                // A placeholder grammar is loaded first so the engine has at least one grammar
                // when RecognizeAsync starts.
                AddRecognizingTextInit();                                   // 인식 초기 단어


                m_SpeechRecognitionEngine.SpeechRecognized += new EventHandler<Microsoft.Speech.Recognition.SpeechRecognizedEventArgs>(SpeechRecognitionEngine_SpeechRecognized);
                m_SpeechRecognitionEngine.SetInputToDefaultAudioDevice();   // 마이크 사용
                // Multiple keeps listening after each result until the engine is disposed.
                m_SpeechRecognitionEngine.RecognizeAsync(Microsoft.Speech.Recognition.RecognizeMode.Multiple);   // 인식활성화
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 인식단어 초기화
        /// </summary>
        private void AddRecognizingTextInit()
        {
            try 
            {
                var grammarBuilder = new Microsoft.Speech.Recognition.GrammarBuilder{Culture = SelectedCultureInfo};
                grammarBuilder.Append(new Microsoft.Speech.Recognition.Choices("+"));
                // The placeholder grammar has an empty name, so no SpeechGroup matches it and its
                // results are ignored.
                m_SpeechRecognitionEngine.LoadGrammar(new Microsoft.Speech.Recognition.Grammar(grammarBuilder) { Name = "" });
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// 검색그룹명이 포함된 인식데이터 찾기
        /// </summary>
        /// <returns></returns>
        private Microsoft.Speech.Recognition.RecognizedPhrase SearchingRecognizedPhrase(Microsoft.Speech.Recognition.RecognitionResult result)
        {
            try
            {
                foreach (Microsoft.Speech.Recognition.RecognizedPhrase recognizedphrase in result.Alternates)
                {
                    // With no search names the top alternate is always used, since the alternates
                    // are not taken in confidence order.
                    if (SearchingGroupName.Count == 0)  
                    {
                        // 검색그룹명이 없다면 Confidence 값 순이 아니라 단어 순으로 판다해서 인식함에 따른 처리
                        // (DoubleClick -> Logcal function, Double -> Double click)
                        break;
                    }

                    // The first alternate, in the engine's order, whose grammar is a searched
                    // group wins.
                    if (SearchingGroupName.Contains(recognizedphrase.Grammar.Name))
                    {
                        return recognizedphrase;
                    }
                }

                // If no alternate belongs to a searched group, fall back to the top result.
                return result.Alternates[0];
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Speaking 메세지 발송
        /// </summary>
        /// <param name="speechvalue">인식 메세지</param>
        /// <param name="groupname">그룹 명</param>
        public void SendingValueAfterEvent(SpeechValue speechvalue, string groupname)
        {
            try
            {
                OnSendingSpeechValueEvent(speechvalue, groupname);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 기본 인식 이벤트
        /// </summary>
        private void SpeechRecognitionEngine_SpeechRecognized(object sender, Microsoft.Speech.Recognition.SpeechRecognizedEventArgs e)
        {
            SpeechGroup     findSpeechGroup;
            SpeechValue     findSpeechValue;


            try
            {
                // 콘솔에 발음 인식한 영어단어와 정확도 출력
                System.Console.WriteLine("Recognized Rate : {0}-{1}:{2}", e.Result.Confidence, e.Result.Grammar.Name, e.Result.Text);


                // 이벤트 처리가 아니라면 ... 끝, 인식단어가 0 개라면 ... 끝
                if (OnSendingSpeechValueEvent == null || e.Result.Alternates.Count < 1) return;


                // 검색그룹명이 포함된 인식데이터
                Microsoft.Speech.Recognition.RecognizedPhrase recognizedPhrase = SearchingRecognizedPhrase(e.Result);


                // 그룹정보 확보
                findSpeechGroup = m_SpeechGroupList.Find(P => P.GroupName == recognizedPhrase.Grammar.Name);


                // 그룹정보가 없거나 음성인식률이 낮으면 ... 끝
                if (findSpeechGroup == null || findSpeechGroup.RecognizedRate > recognizedPhrase.Confidence) return;


                // 값정보 확보
                findSpeechValue = findSpeechGroup.SpeechValueList.Find(P => P.Text == recognizedPhrase.Text);


                // 값정보가 없다면 ... 끝
                if (findSpeechValue == null) return;

                switch (findSpeechGroup.ProcessType)
                {
                    case SpeechEnum.E_ProcessType.Event:
                        // A background group raises the event on a new thread so a slow handler
                        // does not hold the recognition thread.
                        if (findSpeechGroup.IsBackground == true)
                        {
                            System.Console.WriteLine("Thread Start");

                            // 스래드로 이벤트 발생 구조 : 값과 그룹명은 스레드마다 따로 넘김
                            var backgroundThread = new System.Threading.Thread(() => SendingValueAfterEvent(findSpeechValue, findSpeechGroup.GroupName));
                            backgroundThread.Start();

                            System.Console.WriteLine("Thread End");
                        }
                        else
                        {
                            System.Console.WriteLine("Event Start");

                            // Raised directly on the engine's event thread, not the UI thread.
                            OnSendingSpeechValueEvent(findSpeechValue, findSpeechGroup.GroupName);
                            System.Console.WriteLine("Event End");
                        }                        
                        break;
                    case SpeechEnum.E_ProcessType.SendKey:
                        if (findSpeechValue.UseReplaceText == true)
                        {
                            // SendKeys treats characters such as + ^ % ~ and braces as key codes,
                            // so texts containing them type other keys.
                            System.Windows.Forms.SendKeys.Send(findSpeechValue.ReplaceText);
                        }
                        else
                        {
                            System.Windows.Forms.SendKeys.Send(findSpeechValue.Text);
                        }
                        break;
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// 음성 인식 그룹
    /// </summary>
    public class SpeechGroup
    {
        /// <summary>
        /// Defaults: SendKey processing, confidence threshold 0.5, foreground event, empty value
        /// list.
        /// </summary>
        public SpeechGroup()
        {
            try
            {
                InitValue();
            }
            catch
            {
                throw;
            }
        }

        public string GroupName         { get; set; }
        public SpeechEnum.E_ProcessType ProcessType     { get; set; }
        /// <summary>
        /// Compared with recognition confidence, which runs from 0 to 1.
        /// </summary>
        public float RecognizedRate     { get; set; }
        public bool  IsBackground       { get; set; }
        public System.Collections.Generic.List<SpeechValue> SpeechValueList  { get; set; }
       
        private void InitValue()
        {
            try
            {
                GroupName       = "";
                ProcessType     = SpeechEnum.E_ProcessType.SendKey;
                RecognizedRate  = 0.5f;
                IsBackground    = false;
                SpeechValueList = new System.Collections.Generic.List<SpeechValue>();
            }
            catch
            {
                throw;
            }
        }
    }


    /// <summary>
    /// Microsoft 음성합성
    /// </summary>
    public class MSSpeechSpeaker : MSSpeechBase, ISpeechSpeaker
    {
        private Microsoft.Speech.Synthesis.SpeechSynthesizer m_SpeechSynthesizer;
        private System.Media.SoundPlayer                     m_SoundPlayer; 
        private bool m_State;

        public MSSpeechSpeaker(SpeechEnum.E_Language languagecode) : base(languagecode) { }

        /// <summary>
        /// 객체 상태
        /// </summary>
        public bool State { get { return m_State; } }

        /// <summary>
        /// 음성합성 속도
        /// </summary>
        public int SpeakingSpeed { get; set; }

        /// <summary>
        /// 객체 초기화
        /// </summary>
        public void Open()
        {
            // 초기화 과정에 대한 전체 예외처리

            try
            {
                // Without a culture the speaker stays closed and State false.
                if (SelectedCultureInfo == null) return;    // 언어팩 초기화 실패시 리턴

                // Cancels and disposes any earlier synthesizer before making a new one.
                Close();                                    // 합성엔진 초기화 예외처리

                SetSpeechSynthesizer();                     // 객체 초기화
                m_State = true;                             // 객체 상태
            }
            catch
            {
                m_State = false;                            // 객체 상태
            }
        }

        /// <summary>
        /// 객체 종료
        /// </summary>
        public void Close()
        {
            try
            {
                m_State = false;                            // 객체 상태

                if (m_SpeechSynthesizer == null) return;

                // 음성 합성 종료
                m_SpeechSynthesizer.SpeakAsyncCancelAll();

                // 플레이어 종료
                m_SpeechSynthesizer.SetOutputToNull();
                m_SpeechSynthesizer.Dispose();

                // 전체 초기화
                m_SpeechSynthesizer = null;
            }
            catch 
            { 
            }
        }

        /// <summary>
        /// 음성합성
        /// </summary>
        /// <param name="text">텍스트</param>
        public void Speak(string text)
        {
            try
            {
                // 초기화가 되지 않았거나 음성합성 문장이 없다면 리턴
                if (m_SpeechSynthesizer == null || text == "") return;

                // Each call writes into a fresh stream so playback never reads the tail of an
                // earlier utterance.
                m_SoundPlayer.Stream = new System.IO.MemoryStream();                    // 메모리 스풀 할당
                m_SpeechSynthesizer.SetOutputToWaveStream(m_SoundPlayer.Stream);        // 스트림에 저장
                
                m_SpeechSynthesizer.Rate = SpeakingSpeed;                               // 속도 설정
                // Cancels any speech still running so only the newest text is played.
                m_SpeechSynthesizer.SpeakAsyncCancelAll();                              // 종료
                m_SpeechSynthesizer.SpeakAsync(text);                                   // 비동기 처리
            }
            catch 
            {
            }
        }

        private void SetSpeechSynthesizer()
        {
            try
            {
                m_SpeechSynthesizer = new Microsoft.Speech.Synthesis.SpeechSynthesizer();
                // With no voice for the culture, the synthesizer's default voice is kept.
                if (m_SpeechSynthesizer.GetInstalledVoices(SelectedCultureInfo).Count > 0)
                {
                    m_SpeechSynthesizer.SelectVoice(m_SpeechSynthesizer.GetInstalledVoices(SelectedCultureInfo)[0].VoiceInfo.Name);
                }

                m_SoundPlayer    = new System.Media.SoundPlayer();                      // 사운드 플레이어
                // Rate 0 is normal speed; the synthesizer accepts -10 to 10.
                SpeakingSpeed    = 0;                                                   // 말하는 속도
                m_SpeechSynthesizer.SpeakCompleted += new EventHandler<Microsoft.Speech.Synthesis.SpeakCompletedEventArgs>(SpeechSynthesizer_SpeakCompleted);
            }
            catch
            {
                throw;
            }
        }

        // 읽는 다 끝나면 PLAY
        private void SpeechSynthesizer_SpeakCompleted(object sender, Microsoft.Speech.Synthesis.SpeakCompletedEventArgs e)
        {
            try
            {
                // A cancelled text plays nothing: the stream already belongs to the newest text.
                if (e.Cancelled) return;

                // The synthesizer leaves the stream at its end; playback must read from the RIFF
                // header at position 0.
                m_SoundPlayer.Stream.Position = 0;                        // 12바이트 .. RIFF 오류 .. 스트림 처음으로 돌려 읽기
                m_SoundPlayer.Play();
            }
            catch 
            {
            }
        }
    }
}
