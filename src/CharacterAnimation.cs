/*
 * Plays random idle-break animations with matching sounds on the character. PlayAnim picks an
 * index into rndClips, favouring talkIndex on a one-in-three roll, and that same index selects the
 * audio and the optional loop and end clips. Update then runs either a single clip or a
 * three-phase sequence (start clip, loop for 4–10 s, end clip) and returns to idle through
 * InitDefault. IsReachedTime tells callers when a random idle interval, started by InitTime, has
 * passed with no clip active.
 */
using UnityEngine;

public class CharacterAnimation : Singleton<CharacterAnimation> {
	
	/// <summary>
	/// rndClips, rndLoopClips, rndEndClips and the three audio arrays are indexed in parallel, so
	/// each needs at least rndClips.Length entries; a null loop entry means a single clip, and a
	/// null audio entry means silence.
	/// </summary>
	public AnimationClip[] rndClips;
    public AnimationClip[] rndLoopClips;
    public AnimationClip[] rndEndClips;
    /// <summary>
    /// Index of the talking clip in rndClips; a negative value disables both the talk bias and the
    /// speed change in Start.
    /// </summary>
    public int talkIndex;
    
    public AudioClip[] audioClips;
    public AudioClip[] audioLoopClips;
    public AudioClip[] audioEndClips;
    
    private AnimationClip m_currentClip;
    private int m_currentIndexClip;
    private float m_startTime;
    private float m_minTime;
    
    private bool m_isThreePhaseClip = false;
    /// <summary>
    /// 0 is the start clip, 1 the loop clip and 2 the end clip; this only matters when
    /// m_isThreePhaseClip is set.
    /// </summary>
    private int m_clipPhase = 0;
    private float m_startTimeLoopClip;
    private float m_timeLoopClip;
    
    private Character  m_character;
    private CharacterAudio m_characterAudio;
    
    private bool m_isPlayPhrase;

	void Start () {
		
		InitTime();

        m_character = GetComponent<Character>();
        m_characterAudio = GetComponent<CharacterAudio>();
        
        if(talkIndex >= 0) {
            // The talking clip plays at 1.6 times normal speed.
            animation[rndClips[talkIndex].name].speed = 1.6f;
        }
    }
	
	void Update () {
        
        if(m_currentClip != null) {
            // A clip that has stopped either ends the sequence (single clip, or the phase 2 end
            // clip) or, after phase 0, switches to the loop clip for a random 4–10 s.
            if(!animation.IsPlaying(m_currentClip.name)) {
                if(!m_isThreePhaseClip || m_clipPhase == 2) {
                    InitDefault();
                } else if(m_clipPhase == 0) {
                    m_clipPhase = 1;
                    m_currentClip = rndLoopClips[m_currentIndexClip];
                    animation.Play(m_currentClip.name);
                    
                    m_startTimeLoopClip = Time.time;
                    m_timeLoopClip = Random.Range(4f, 10f);
                    
                    if(audioLoopClips[m_currentIndexClip] != null) {
                        m_characterAudio.Play(audioLoopClips[m_currentIndexClip], true, 0.6f);
                    }
                }
            } else {
                // A talk clip ends as soon as its phrase audio stops, even while the animation is
                // still playing.
                if(m_isPlayPhrase && !m_characterAudio.source.isPlaying) {
                    InitDefault();
                }
                
                // The loop phase is timed rather than waiting for the clip to stop; for example, a
                // loop started at t=20 with duration 7 switches to the end clip at t>=27.
                if(m_isThreePhaseClip && m_clipPhase == 1 && Time.time - m_startTimeLoopClip >= m_timeLoopClip) {
                    m_clipPhase = 2;
                    m_currentClip = rndEndClips[m_currentIndexClip];
                    animation.Play(m_currentClip.name);
                    
                    if(audioEndClips[m_currentIndexClip] != null) {
                        m_characterAudio.Play(audioEndClips[m_currentIndexClip], false, 0.6f);
                    }
                }
            }
        } else {
		    // Nothing is playing, so Update stops until PlayAnim enables it.
		    enabled = false;
        }
	}
    
    /// <summary>
    /// Returns to idle with a 0.2 s blend and restarts the idle timer, so IsReachedTime waits a
    /// fresh random interval.
    /// </summary>
    public void InitDefault() {
        InitTime();
        m_currentClip = null;
        enabled = false;
        m_character.SetAnimState(Character.CharAnimState.CAS_IDLE, 0.2f);
        m_clipPhase = 0;
        m_isThreePhaseClip = false;
        
        m_isPlayPhrase = false;
    }
    
    public void PlayAnim() {
        // Example: with 5 clips and talkIndex 2, rnd is 0–4, and a roll of 1 out of {0,1,2} forces
        // it to 2.
        int rnd = Random.Range(0, rndClips.Length);
        
        if(talkIndex >= 0) {
            if(Random.Range(0, 3) == 1) {
                rnd = talkIndex;
            }
        }
        
        m_currentClip = rndClips[rnd];
        
        animation.CrossFade(m_currentClip.name, 0.2f);
        
        m_currentIndexClip = rnd;
        
        if(m_currentIndexClip == talkIndex) {
            m_characterAudio.PlayPhrases();
            m_isPlayPhrase = true;
        }
        
        if(audioClips[m_currentIndexClip] != null) {
            m_characterAudio.Play(audioClips[m_currentIndexClip], false, 0.6f);
        }
        
        // A loop clip at this index makes this a three-phase sequence.
        if(rndLoopClips[m_currentIndexClip] != null) {
            m_isThreePhaseClip = true;
        } else {
            m_isThreePhaseClip = false;
        }

        m_clipPhase = 0;

        enabled = true;
        
        InitTime();
    }
    
    /// <summary>
    /// Does nothing when no clip is active; unlike InitDefault, it neither sets the idle state nor
    /// resets the phase.
    /// </summary>
    public void Stop() {
        if(m_currentClip != null) {
            animation.Stop(m_currentClip.name);
            m_characterAudio.source.Stop();

            m_currentClip = null;
            enabled = false;
            m_isPlayPhrase = false;
        }
    }
    
    public bool IsPlayAnim() {
        if(m_currentClip != null) {
            return true;
        } else {
            return false;   
        }
    }
    
    /// <summary>
    /// True only when no clip is active and the random interval since InitTime has elapsed.
    /// </summary>
    public bool IsReachedTime() {
        if(m_currentClip == null) {
            if(Time.time - m_startTime > m_minTime) {
                return true;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }
    
    public void InitTime(int increase = 0) {
        m_startTime = Time.time;
        // The integer overload is used, so the result is a whole number from 6+increase to
        // 10+increase; for example, increase 2 gives 8 to 12.
        m_minTime = Random.Range(6 + increase, 11 + increase);
    }
}
