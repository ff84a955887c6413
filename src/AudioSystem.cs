using UnityEngine;

/// <summary>
/// Plays every sound of the game; while the sound button has switched sound off, silently.
/// </summary>
public class AudioSystem : Singleton<AudioSystem> {

    public void Play(AudioSource source) {
        if (!Singleton<GuiSoundButton>.Instance.isSoundOn) {
            source.volume = 0;
        }
        source.Play();
    }
}
