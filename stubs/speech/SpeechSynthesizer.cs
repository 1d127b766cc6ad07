// Stand-in for System.Speech (Windows speech synthesis), which Mono on Linux lacks: only the members the
// card tool (002_GPSLOG) calls. "Speaking" writes the text on standard output.
namespace System.Speech.Synthesis
{
    public enum VoiceGender
    {
        NotSet,
        Male,
        Female,
        Neutral
    }

    public enum VoiceAge
    {
        NotSet,
        Child = 10,
        Teen = 15,
        Adult = 30,
        Senior = 65
    }

    public sealed class SpeechSynthesizer
    {
        private VoiceGender gender;
        private VoiceAge age;

        public int Volume { get; set; } = 100;

        public int Rate { get; set; }

        // There is one voice: the hints are kept and change nothing.
        public void SelectVoiceByHints(VoiceGender gender, VoiceAge age)
        {
            this.gender = gender;
            this.age = age;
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
    }
}
