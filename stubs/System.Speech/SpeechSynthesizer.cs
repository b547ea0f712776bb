// Stand-in for System.Speech.Synthesis.SpeechSynthesizer (no speech engine on this machine): it
// writes each prompt it would speak to the console (the program's log output) instead.
using System;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer : IDisposable
    {
        string voice;

        public void SelectVoice(string name)
        {
            voice = name;
        }

        public void SetOutputToDefaultAudioDevice()
        {
        }

        public void SpeakAsync(string textToSpeak)
        {
            Console.WriteLine("SPEECH: " + (voice != null ? "(" + voice + ") " : "") + textToSpeak);
        }

        public void Dispose()
        {
        }
    }
}
