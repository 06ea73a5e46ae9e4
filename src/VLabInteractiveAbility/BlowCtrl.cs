using System.Collections.Generic;
using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// Listens to the default microphone and calls every queued entry when a blow starts, that
    /// is when the peak of the latest samples reaches the minimum volume.
    /// </summary>
    public class BlowCtrl : MonoSingleton<BlowCtrl>
    {
        private const int SampleWindow = 128;

        private readonly Dictionary<int, BlowData> _queue = new Dictionary<int, BlowData>();
        private readonly float[] _samples = new float[SampleWindow];
        private AudioClip _clip;
        private double _minVolume = 0.1;
        private bool _blowing;

        void Awake()
        {
            _clip = Microphone.Start(null, true, 1, 44100);
        }

        public void SetMinVolume(double volume)
        {
            _minVolume = volume;
        }

        public void AddToQueue(BlowData data)
        {
            _queue[data.id] = data;
        }

        public void RemoveFromQueue(BlowData data)
        {
            if (data != null)
            {
                _queue.Remove(data.id);
            }
        }

        void Update()
        {
            bool blowing = GetVolume() >= _minVolume;
            if (blowing && !_blowing)
            {
                // A callback may leave the queue, so a copy is walked.
                foreach (var data in new List<BlowData>(_queue.Values))
                {
                    data.cb?.Invoke();
                }
            }
            _blowing = blowing;
        }

        private float GetVolume()
        {
            if (_clip == null)
            {
                return 0f;
            }
            int offset = Microphone.GetPosition(null) - SampleWindow;
            if (offset < 0)
            {
                offset += _clip.samples;
            }
            _clip.GetData(_samples, offset);
            float peak = 0f;
            foreach (var sample in _samples)
            {
                peak = Mathf.Max(peak, Mathf.Abs(sample));
            }
            return peak;
        }
    }
}
