/*
 * A recognizable phrase and what it yields: every text field starts empty and ReturnType starts as
 * Text, so a plain value returns its spoken Text.
 */
namespace RenraTix
{
    public class SpeechValue
    {
        public SpeechValue()
        {
            try
            {
                Text = "";                
                Code = "";
                ExtraCode = "";
                ReturnType = SpeechEnum.E_ReturnType.Text;
                UseReplaceText = false;
                ReplaceText = "";
            }
            catch
            {
                throw;
            }
        }

        public string Text             { get; set; }
        public string Code             { get; set; }
        public string ExtraCode        { get; set; }

        public SpeechEnum.E_ReturnType ReturnType { get; set; }
        /// <summary>
        /// When true, ReplaceText is typed or returned in place of Text.
        /// </summary>
        public bool UseReplaceText { get; set; }
        public string ReplaceText { get; set; }
    }
}
