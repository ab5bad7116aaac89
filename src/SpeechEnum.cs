/*
 * Options for language, engine kind, provider, returned value form and how recognized phrases are
 * handled.
 */
using System;

namespace RenraTix
{
    public class SpeechEnum
    {
        public enum E_Language {  Korean, English }
        public enum E_SpeechType { Recognizer, Speaker, Both }
        public enum E_Provider { MS }
        public enum E_ReturnType {Text, Code, Object}
        public enum E_ProcessType {Event, SendKey}
    }
}
