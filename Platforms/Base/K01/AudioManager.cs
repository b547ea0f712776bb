using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Speech.Synthesis;

namespace Platforms.Base.K01
{
    /// <summary>
    /// All prompts share one synthesizer, so SpeakAsync queues each message behind any speech still
    /// in progress.
    /// </summary>
    public static class AudioManager
    {
        public static SpeechSynthesizer synth = new SpeechSynthesizer();
        public static SoundPlayer soundplayer = new SoundPlayer();
        public static bool IsDoorAjarPlaying = false;

        public static Stopwatch VoiceWatch = Stopwatch.StartNew();
        public static Stopwatch DoorAjarWatch = new Stopwatch();

        /// <summary>
        /// Binds the output to the default audio device unless a prompt is being spoken, while which
        /// the output cannot change (the prompt asked for then is queued behind it).
        /// </summary>
        static void SetOutputWhileReady()
        {
            if (synth.State == SynthesizerState.Ready)
                synth.SetOutputToDefaultAudioDevice();
        }

        public static void PlaySpeak(string message)
        {
            try
            {
                // VoiceWatch marks the time of the most recent spoken prompt (or warning beep).
                VoiceWatch.Restart();
                // Output is re-bound on every call made while nothing is spoken, so whatever is the
                // current default device gets used.
                SetOutputWhileReady();  // Set the synthesizer to output to the default audio device.
                synth.SpeakAsync(message);
                // The prompt ends the door-ajar loop; PollAudio starts it again 5 s later while the
                // door stays open.
                StopDoorAjarLoop();
            }
            catch (Exception) { }
        }

        public static void PlayOutOfTime()
        {
            try
            {
                VoiceWatch.Restart();
                SetOutputWhileReady();  // Set the synthesizer to output to the default audio device.
                synth.SpeakAsync("Out of time. Stand Clear.");
            }
            catch (Exception) { }
        }

        public static void PlaySessionEnd()
        {
            try
            {
                VoiceWatch.Restart();
                SetOutputWhileReady();  // Set the synthesizer to output to the default audio device.
                synth.SpeakAsync("Session ended. Stand Clear.");
            }
            catch (Exception) { }
        }

        public static void PlaySeatBeltDoor()
        {
            try
            {
                VoiceWatch.Restart();
                SetOutputWhileReady();  // Set the synthesizer to output to the default audio device.
                synth.SpeakAsync("Check seatbelt and door.");
                StopDoorAjarLoop();
            }
            catch (Exception) { }
        }

        public static void PlayEmergencyLatch()
        {
            try
            {
                VoiceWatch.Restart();
                SetOutputWhileReady();  // Set the synthesizer to output to the default audio device.
                synth.SpeakAsync("Check Emergency Stop latch.");
                StopDoorAjarLoop();
            }
            catch (Exception) { }
        }

        public static void PlayEmergencyStop()
        {
            try
            {
                VoiceWatch.Restart();
                SetOutputWhileReady();  // Set the synthesizer to output to the default audio device.
                synth.SpeakAsync("Check Emergency Stop switch.");
                StopDoorAjarLoop();
            }
            catch (Exception) { }
        }

        public static void PlayDoorAjarLoop()
        {
            try
            {
                DoorAjarWatch.Restart();
                // Assigning a new stream replaces whatever this player is sounding. PlayLooping
                // repeats until Stop or another play.
                soundplayer.Stream = Resource.car_door_ajar;
                soundplayer.PlayLooping();
                IsDoorAjarPlaying = true;
            }
            catch (Exception) { }
        }

        public static void PlayWarning()
        {
            // This shares the player with the door-ajar loop, so the beep ends that loop; as after a
            // prompt, PollAudio starts it again 5 s later.
            StopDoorAjarLoop();
            VoiceWatch.Restart();
            soundplayer.Stream = Resource.beep;
            soundplayer.Play();
        }

        public static void StopDoorAjarLoop()
        {
            try
            {
                // Reset stops and zeroes the watch, so it reads 0 while no loop is running.
                DoorAjarWatch.Reset();
                soundplayer.Stop();
                IsDoorAjarPlaying = false;
            }
            catch (Exception) { }
        }
    }
}
