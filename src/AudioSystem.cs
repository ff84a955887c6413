using UnityEngine;

/// <summary>
/// Plays every sound of the game, unless the sound button has switched sound off.
/// </summary>
public class AudioSystem : Singleton<AudioSystem> {

    public void Play(AudioSource source) {
        if (Singleton<GuiSoundButton>.Instance.isSoundOn) {
            source.Play();
        }
    }
}
