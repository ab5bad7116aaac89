using System.Reflection;
using Xunit;

namespace RenraTix.Tests
{
    public class SpeakerTests
    {
        /// <summary>Speaks the text and returns the WAV left in the speaker's sound player.</summary>
        private static byte[] Spoken(TestSpeech speech, string text)
        {
            speech.Speak(text);
            var player = (System.Media.SoundPlayer)typeof(MSSpeechSpeaker).GetField("m_SoundPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(speech.Speaker);
            var stream = (System.IO.MemoryStream)player.Stream;
            // The stream ends where the written WAV ends, and again once the player has read it through.
            Wait.Until(() => stream.Length > 0 && stream.Position == stream.Length);
            return stream.ToArray();
        }

        [Fact]
        public void SpeakLeavesAWaveThatIsShorterWhenFaster()
        {
            var speech = new TestSpeech(SpeechEnum.E_SpeechType.Speaker);
            Assert.True(speech.CheckSpeechSpeaker());

            byte[] normal = Spoken(speech, "speech synthesis for windows forms");
            speech.Speaker.SpeakingSpeed = 10;
            byte[] fast = Spoken(speech, "speech synthesis for windows forms");
            // A text cancelled by the next Speak plays nothing; the next one is played whole.
            speech.Speak("a longer text that the next call cancels before it is spoken");
            Assert.Equal(fast, Spoken(speech, "speech synthesis for windows forms"));

            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(normal, 0, 4));
            Assert.Equal("WAVE", System.Text.Encoding.ASCII.GetString(fast, 8, 4));
            Assert.True(fast.Length < normal.Length * 0.75, fast.Length + " is not shorter than " + normal.Length);
            speech.Close();
            Assert.False(speech.CheckSpeechSpeaker());
        }
    }
}
