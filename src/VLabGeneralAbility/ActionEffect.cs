namespace VLabGeneralAbility
{
    /// <summary>
    /// A timed effect driven by its owner: Play starts it, Update advances it while playing and
    /// Reset ends it, raising onComplete.
    /// </summary>
    public abstract class ActionEffect
    {
        public CommonEvent onComplete = new CommonEvent();

        private bool _playing;

        public void Play()
        {
            _playing = true;
            OnPlay();
        }

        public void Update()
        {
            if (_playing)
            {
                OnRunning();
            }
        }

        public void Reset()
        {
            bool wasPlaying = _playing;
            _playing = false;
            OnReset();
            if (wasPlaying)
            {
                onComplete.Invoke();
            }
        }

        protected abstract void OnPlay();

        protected abstract void OnReset();

        protected abstract void OnRunning();
    }
}
