/*
 * Owns one AudioSource, added in Awake, that carries every character sound: wake-up, hit screams,
 * death screams, phrases and arbitrary clips. Each play method sets the clip, volume and loop
 * flag, records the volume in m_currentVolume, and hands the source to AudioSystem to start it.
 * The sound toggle mutes by setting the volume to 0 and restores m_currentVolume when sound is
 * switched back on. Because the source is shared, each new sound replaces the one playing.
 */
using UnityEngine;

public class CharacterAudio : MonoBehaviour {
	
	private AudioSource m_audioSource;
    
    public AudioClip wakeUpClip;
    
    public AudioClip[] screamClips;
    
    public AudioClip[] screamDieClips;

    public AudioClip[] phrasesClips;

    public float phrasesVolume = 1f;
    
    /// <summary>
    /// Set by PlayPhrases and cleared by PlayWakeUp, PlayHit and PlayDie; PlayHit uses it to stop a
    /// phrase.
    /// </summary>
    private bool isPhrasePlay;
    
    /// <summary>
    /// Last requested volume, restored when sound is switched back on.
    /// </summary>
    private float m_currentVolume;

    public AudioSource source {
		get {
            return m_audioSource;
        }
    }

    void Awake() {
        
        m_audioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;

	}
    
	void Start () {
        Singleton<GuiSoundButton>.Instance.OnChanges += OnSoundChanges;
	}
    
    void OnSoundChanges(bool _enabled) {
        if (_enabled) {
            m_audioSource.volume = m_currentVolume;
        }
        else {
            m_audioSource.volume = 0;
        }
    }

    public void PlayWakeUp() {
        
        if(isPhrasePlay) {
            isPhrasePlay = false;
        }
        
        m_audioSource.clip = wakeUpClip;
        m_currentVolume = 1f;
        m_audioSource.volume = m_currentVolume;
        m_audioSource.loop = false;
		Singleton<AudioSystem>.Instance.Play(m_audioSource);
    }
    
    public void PlayHit(bool immediately = false) {
        
        if(isPhrasePlay) {
            isPhrasePlay = false;
            m_audioSource.Stop();
        }
        
        // A scream starts only when the source is idle or immediately is true, so rapid hits do
        // not cut each other off; a phrase has already been stopped above, so a hit always
        // replaces it.
        if(!m_audioSource.isPlaying || immediately) {
            int rnd = Random.Range(0, screamClips.Length);
            
            m_audioSource.clip = screamClips[rnd];
            m_currentVolume = 0.4f;
            m_audioSource.volume = m_currentVolume;
            m_audioSource.loop = false;
			Singleton<AudioSystem>.Instance.Play(m_audioSource);
            // Pitch is varied randomly between 0.98 and 1.02.
            m_audioSource.pitch = Random.Range(0.98f, 1.02f);
        }
    }
    
    public void PlayDie() {
        
        if(isPhrasePlay) {
            isPhrasePlay = false;
        }
        
        int rnd = Random.Range(0, screamDieClips.Length);
        
        m_audioSource.clip = screamDieClips[rnd];
        m_currentVolume = 1f;
        m_audioSource.volume = m_currentVolume;
        m_audioSource.loop = false;
		Singleton<AudioSystem>.Instance.Play(m_audioSource);
        m_audioSource.pitch = Random.Range(0.9f, 1.1f);
    }
    
    public void PlayPhrases() {
        // With an empty array nothing plays and isPhrasePlay stays unchanged.
        if(phrasesClips.Length > 0) {
            int rnd = Random.Range(0, phrasesClips.Length);

            m_audioSource.clip = phrasesClips[rnd];
            m_currentVolume = phrasesVolume;
            m_audioSource.volume = m_currentVolume;
            m_audioSource.loop = false;
			Singleton<AudioSystem>.Instance.Play(m_audioSource);

            isPhrasePlay = true;
        }
    }
    
    /// <summary>
    /// Used by CharacterAnimation for clip-specific and looping sounds; it does not touch
    /// isPhrasePlay.
    /// </summary>
    public void Play(AudioClip clip, bool isLoop = false, float volume = 0.6f) {
        m_audioSource.clip = clip;
        m_currentVolume = volume;
        m_audioSource.volume = m_currentVolume;
        m_audioSource.loop = isLoop;
		Singleton<AudioSystem>.Instance.Play(m_audioSource);
    }
}
