// Stand-in for UnityEngine's Microphone and AudioClip: the host sets the input volume (no audio device here).
namespace UnityEngine
{
    public static class Microphone
    {
        private static AudioClip s_Clip;
        private static float s_StartTime;
        internal static float s_Volume;

        // Stand-in only: the amplitude of the samples the recording clip yields.
        public static void SetVolume(float volume)
        {
            s_Volume = volume;
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = new AudioClip { name = "Microphone", frequency = frequency, samples = lengthSec * frequency, _loop = loop };
            s_StartTime = Time.time;
            return s_Clip;
        }

        // Samples recorded so far in simulated time, wrapping when looping.
        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null || s_Clip.samples == 0)
            {
                return 0;
            }
            int n = (int)((Time.time - s_StartTime) * s_Clip.frequency + 1e-3f);
            return s_Clip._loop ? n % s_Clip.samples : System.Math.Min(n, s_Clip.samples);
        }

        internal static bool IsRecordingInto(AudioClip clip)
        {
            return s_Clip != null && ReferenceEquals(s_Clip, clip);
        }
    }

    public sealed class AudioClip : Object
    {
        internal bool _loop;

        public int samples { get; internal set; }

        public int frequency { get; internal set; }

        // The recording clip yields samples of the host-set volume, alternating in sign.
        public bool GetData(float[] data, int offsetSamples)
        {
            float v = Microphone.IsRecordingInto(this) ? Microphone.s_Volume : 0f;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (offsetSamples + i) % 2 == 0 ? v : -v;
            }
            return true;
        }
    }
}
