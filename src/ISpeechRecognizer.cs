namespace RenraTix
{
    // Interface 선언시 재정의 메서드엔 Virtual, Override ... 필요없음, 하지만 구현 클래스에서 재정의시엔 명정해줌...
    // 구현 클래스의 재정의 .... "Virtual, Override" ...

    public delegate void ProcessInvoke(object sender);                                          // 음성 대리자
    /// <summary>
    /// groupname is the SpeechGroup.GroupName, which is also the grammar name.
    /// </summary>
    public delegate void SendingSpeechValueEventHandler(SpeechValue speechvalue, string groupname); // 음성 이벤트

    /// <summary>
    /// 음성인식
    /// </summary>
    public interface ISpeechRecognizer
    {
        // Property ... Use "user interface / user"
        bool State { get; }
        /// <summary>
        /// Names of groups whose alternates are preferred over the top result; empty means always
        /// the top result.
        /// </summary>
        System.Collections.Generic.List<string> SearchingGroupName { get; set; }   // 인식 단어 처리

        // Method
        void Open();
        void Close();

        void AddRecognizingText(string name, System.Collections.Generic.List<string> textlist);
        void AddRecognizingText(string name, SpeechEnum.E_ProcessType processtype, System.Collections.Generic.List<string> textlist);
        void AddRecognizingText(string name, SpeechEnum.E_ProcessType processtype, SpeechEnum.E_ReturnType returntype, System.Collections.Generic.List<string> textlist);
        void AddRecognizingText(string name, SpeechEnum.E_ProcessType processtype, System.Collections.Generic.List<SpeechValue> speechvaluelist);
        void AddRecognizingText(SpeechGroup speechgroup);

        // Event
        event SendingSpeechValueEventHandler OnSendingSpeechValue;
    }

    /// <summary>
    /// 음성합성
    /// </summary>
    public interface ISpeechSpeaker
    {
        // Property ... Use "user interface / user"
        bool State { get; }
        int SpeakingSpeed { get; set; }

        // Method   
        void Open();
        void Close();
        void Speak(string text);
    }
}
