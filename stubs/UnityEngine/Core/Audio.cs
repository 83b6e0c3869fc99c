// Stand-in for the Unity engine (AudioClip, AudioSource, CanvasGroup): written for this project,
// not Unity's code. Clips are silent: they carry a name and a length only.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>
    /// A clip counts as playing for its length in unscaled time, or until stopped when looping.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _playEndsAt;
        private float _oneShotsEndAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        public bool isPlaying =>
            (_playing && clip != null && (loop || Time.unscaledTime < _playEndsAt)) || Time.unscaledTime < _oneShotsEndAt;

        public void Play()
        {
            if (clip == null)
                return;

            _playing = true;
            _playEndsAt = Time.unscaledTime + clip.length;
            EngineHost.RaiseSoundStarted(this, clip);
        }

        public void Stop()
        {
            _playing = false;
            _oneShotsEndAt = 0f;
        }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null)
                return;

            _oneShotsEndAt = Mathf.Max(_oneShotsEndAt, Time.unscaledTime + oneShot.length);
            EngineHost.RaiseSoundStarted(this, oneShot);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}
