/*
 * Plays Unity audio through one looping music AudioSource and a growable pool of SFX AudioSources,
 * all attached to a single GameObject that the constructor creates. PlaySfx asks
 * GetAvailableSfxSource for an idle source, which adds sources up to the cap and silently drops
 * the sound once every source is busy. Each source's volume is the master volume times its channel
 * volume, and every setter clamps and stores its value before UpdateVolumes pushes the products to
 * all sources. After Dispose stops and destroys everything, most members throw
 * ObjectDisposedException, but the three stored volume getters and MaxSfxSources still return
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrameLor.Framework.Audio
{
    public sealed class AudioService : IAudioService, IDisposable
    {
        private readonly AudioSource _musicSource;
        private readonly List<AudioSource> _sfxSources;
        private readonly GameObject _audioObject;
        /// <summary>
        /// Hard cap on the pool; sources are added but never removed until Dispose.
        /// </summary>
        private readonly int _maxSfxSources;

        private float _masterVolume;
        private float _musicVolume;
        private float _sfxVolume;
        private bool _disposed;

        public float MasterVolume => _masterVolume;
        public float MusicVolume => _musicVolume;
        public float SfxVolume => _sfxVolume;

        public int SfxSourceCount
        {
            get
            {
                ThrowIfDisposed();
                return _sfxSources.Count;
            }
        }

        public int ActiveSfxCount
        {
            get
            {
                ThrowIfDisposed();

                int count = 0;

                foreach (AudioSource source in _sfxSources)
                {
                    if (source.isPlaying)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public int MaxSfxSources => _maxSfxSources;

        public AudioService(
            Transform parent = null,
            int initialSfxSources = 5,
            int maxSfxSources = 20
        )
        {
            if (initialSfxSources < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(initialSfxSources));
            }

            // Example: initialSfxSources 5 with maxSfxSources 3 throws here, reported under
            // maxSfxSources.
            if (maxSfxSources < 1 || initialSfxSources > maxSfxSources)
            {
                throw new ArgumentOutOfRangeException(nameof(maxSfxSources));
            }

            _maxSfxSources = maxSfxSources;
            _masterVolume = 1f;
            _musicVolume = 1f;
            _sfxVolume = 1f;
            _sfxSources = new List<AudioSource>();

            // All sources are components on this one object, so destroying it in Dispose removes
            // them together.
            _audioObject = new GameObject("AudioService");

            if (parent != null)
            {
                // Passing false keeps the default local transform instead of preserving a world
                // position.
                _audioObject.transform.SetParent(parent, false);
            }

            _musicSource = _audioObject.AddComponent<AudioSource>();
            _musicSource.playOnAwake = false;
            _musicSource.loop = true;
            // A spatialBlend of 0 makes playback fully 2D, so the object's position has no effect.
            _musicSource.spatialBlend = 0f;

            for (int i = 0; i < initialSfxSources; i++)
            {
                CreateSfxSource();
            }
        }

        public void PlayMusic(AudioClip clip, bool loop = true)
        {
            ThrowIfDisposed();

            if (clip == null)
            {
                throw new ArgumentNullException(nameof(clip));
            }

            _musicSource.Stop();
            _musicSource.clip = clip;
            _musicSource.loop = loop;
            // Example: master 0.5 and music 0.8 give a source volume of 0.4.
            _musicSource.volume = _masterVolume * _musicVolume;
            _musicSource.Play();
        }

        public void StopMusic()
        {
            ThrowIfDisposed();

            _musicSource.Stop();
            _musicSource.clip = null;
        }

        public void PlaySfx(AudioClip clip)
        {
            ThrowIfDisposed();

            if (clip == null)
            {
                throw new ArgumentNullException(nameof(clip));
            }

            AudioSource source = GetAvailableSfxSource();

            // Null means the pool is at its cap and every source is playing, so the sound is
            // dropped without error.
            if (source == null)
            {
                return;
            }

            source.clip = clip;
            // Sources that were just created start at Unity's default volume, so the volume is set
            // on every play.
            source.volume = _masterVolume * _sfxVolume;
            source.Play();
        }

        public void SetMasterVolume(float volume)
        {
            ThrowIfDisposed();

            // Clamp01 keeps the value in 0..1; for example, 1.5 becomes 1 and -0.2 becomes 0.
            _masterVolume = Mathf.Clamp01(volume);

            UpdateVolumes();
        }

        public void SetMusicVolume(float volume)
        {
            ThrowIfDisposed();

            _musicVolume = Mathf.Clamp01(volume);

            UpdateVolumes();
        }

        public void SetSfxVolume(float volume)
        {
            ThrowIfDisposed();

            _sfxVolume = Mathf.Clamp01(volume);

            UpdateVolumes();
        }

        public bool IsMusicPlaying
        {
            get
            {
                ThrowIfDisposed();
                return _musicSource.isPlaying;
            }
        }

        public AudioClip CurrentMusicClip
        {
            get
            {
                ThrowIfDisposed();
                return _musicSource.clip;
            }
        }

        public float EffectiveMusicVolume
        {
            get
            {
                ThrowIfDisposed();
                // Reads the source itself, so it reflects the value last written by PlayMusic or
                // UpdateVolumes.
                return _musicSource.volume;
            }
        }

        public float EffectiveSfxVolume
        {
            get
            {
                ThrowIfDisposed();
                return _masterVolume * _sfxVolume;
            }
        }

        private AudioSource GetAvailableSfxSource()
        {
            // Scans in creation order, so the earliest idle source is reused before the pool
            // grows.
            foreach (AudioSource source in _sfxSources)
            {
                if (!source.isPlaying)
                {
                    source.clip = null;
                    return source;
                }
            }

            // Example: with a cap of 20 and 20 busy sources, nothing is created and null is
            // returned.
            if (_sfxSources.Count < _maxSfxSources)
            {
                return CreateSfxSource();
            }

            return null;
        }

        private AudioSource CreateSfxSource()
        {
            AudioSource source = _audioObject.AddComponent<AudioSource>();

            source.playOnAwake = false;
            source.loop = false;
            source.spatialBlend = 0f;

            _sfxSources.Add(source);

            return source;
        }

        private void UpdateVolumes()
        {
            _musicSource.volume = _masterVolume * _musicVolume;

            float sfxVolume = _masterVolume * _sfxVolume;

            // Also changes the volume of SFX that are already playing.
            foreach (AudioSource source in _sfxSources)
            {
                source.volume = sfxVolume;
            }
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(AudioService));
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Set before cleanup so that later calls return at the check above.
            _disposed = true;

            _musicSource.Stop();

            foreach (AudioSource source in _sfxSources)
            {
                source.Stop();
            }

            if (_audioObject != null)
            {
                // Destroy is deferred to the end of the frame; outside play mode, DestroyImmediate
                // removes the object at once.
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(_audioObject);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(_audioObject);
                }
            }

            // Drops the references to components that were destroyed along with the GameObject.
            _sfxSources.Clear();
        }
    }
}
