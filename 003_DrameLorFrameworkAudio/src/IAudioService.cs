/*
 * Contract for playing music and pooled sound effects and for adjusting master, music and SFX
 * volumes; AudioService implements it.
 */
using UnityEngine;

namespace DrameLor.Framework.Audio
{
    public interface IAudioService
    {
        float MasterVolume { get; }
        float MusicVolume { get; }
        float SfxVolume { get; }

        void PlayMusic(AudioClip clip, bool loop = true);
        void StopMusic();

        void PlaySfx(AudioClip clip);

        void SetMasterVolume(float volume);
        void SetMusicVolume(float volume);
        void SetSfxVolume(float volume);
    }
}
