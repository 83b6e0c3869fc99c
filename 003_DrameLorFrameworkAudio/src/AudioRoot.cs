/*
 * Builds an AudioService from the pool sizes and volumes set in the inspector, parents its audio
 * object under this object's transform, and registers it with Context as IAudioService when
 * Compose runs.
 */
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;

namespace DrameLor.Framework.Audio
{
    public sealed class AudioRoot : FrameworkRoot, IComposable
    {
        [Header("SFX Pool")]
        [SerializeField, Min(0)]
        private int _initialSfxSources = 5;

        /// <summary>
        /// If _initialSfxSources is set above this value, the AudioService constructor throws
        /// ArgumentOutOfRangeException during Compose.
        /// </summary>
        [SerializeField, Min(1)]
        private int _maxSfxSources = 20;

        [Header("Volume")]
        [SerializeField, Range(0f, 1f)]
        private float _masterVolume = 1f;

        [SerializeField, Range(0f, 1f)]
        private float _musicVolume = 1f;

        [SerializeField, Range(0f, 1f)]
        private float _sfxVolume = 1f;

        public void Compose()
        {
            AudioService service = new AudioService(
                transform,
                _initialSfxSources,
                _maxSfxSources);

            // These setters clamp each volume and push it to the music source and the initial SFX
            // sources.
            service.SetMasterVolume(_masterVolume);
            service.SetMusicVolume(_musicVolume);
            service.SetSfxVolume(_sfxVolume);

            Context.RegisterService<IAudioService>(service, true);
        }
    }
}
