// Stand-in for System.Speech (Windows speech synthesis), which Mono on Linux lacks: only the members the
// card tool (GPSLOG) calls. "Speaking" writes the text on standard output.
namespace System.Speech.Synthesis
{
    public enum VoiceGender
    {
        Female
    }

    public enum VoiceAge
    {
        Teen
    }

    public sealed class SpeechSynthesizer : IDisposable
    {
        public int Volume { get; set; } = 100;

        public int Rate { get; set; }

        // There is one voice, so the hints have nothing to choose from.
        public void SelectVoiceByHints(VoiceGender gender, VoiceAge age)
        {
        }

        public void Speak(string textToSpeak)
        {
            if (this.Volume > 0)
            {
                Console.Out.WriteLine(textToSpeak);
                Console.Out.Flush();
            }
        }

        // Said at once: a line on standard output takes no time to "play".
        public void SpeakAsync(string textToSpeak)
        {
            this.Speak(textToSpeak);
        }

        // Standard output is all it holds, and that stays open.
        public void Dispose()
        {
        }
    }
}
