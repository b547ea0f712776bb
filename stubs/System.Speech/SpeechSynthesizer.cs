// Stand-in for System.Speech.Synthesis.SpeechSynthesizer (no speech engine on this machine): it
// writes each prompt it would speak to the console (the program's log output) instead. A prompt
// counts as being spoken for 60 ms a character after those queued before it; while one is, State
// is Speaking and changing the output throws, as the real synthesizer's does.
using System;

namespace System.Speech.Synthesis
{
    public enum SynthesizerState
    {
        Ready,
        Speaking,
        Paused,
    }

    public class SpeechSynthesizer : IDisposable
    {
        string voice;
        DateTime speakingUntil;

        public SynthesizerState State
        {
            get { return DateTime.UtcNow < speakingUntil ? SynthesizerState.Speaking : SynthesizerState.Ready; }
        }

        public void SelectVoice(string name)
        {
            voice = name;
        }

        public void SetOutputToDefaultAudioDevice()
        {
            if (State == SynthesizerState.Speaking)
                throw new InvalidOperationException("Cannot set the output while speaking.");
        }

        public void SpeakAsync(string textToSpeak)
        {
            Console.WriteLine("SPEECH: " + (voice != null ? "(" + voice + ") " : "") + textToSpeak);
            speakingUntil = (State == SynthesizerState.Speaking ? speakingUntil : DateTime.UtcNow).AddMilliseconds(60 * textToSpeak.Length);
        }

        public void Dispose()
        {
        }
    }
}
