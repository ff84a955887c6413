/*
 * Moves the ragdoll bones back into a pose sampled from animClip. Start samples the clip at 0.5 s,
 * has the Tweener on each ragdoll rigidbody calculate its target against relativeTransform, and
 * disables itself. Play clamps the horizontal start, shifts each tweener's source x and plays
 * firstTweener; its completion starts all other tweeners. When every other tweener has reported
 * completion, parents are restored, the root moves to firstTweener's x plus offset, and the
 * character returns to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollToAnim : MonoBehaviour {
    
    public AnimationClip animClip;
    public Tweener firstTweener;
    public Transform relativeTransform;
    
    /// <summary>
    /// Margin beyond the screen body colliders used to clamp the horizontal start position.
    /// </summary>
    public float borderMarginToRelTrans = 0.6f;
    
    public Vector3 offset = Vector3.zero;
    
    private Character m_character;
    
    private Dictionary<string, Orientation> m_transformBones = new Dictionary<string, Orientation>();
    private List<Tweener> m_tweeners = new List<Tweener>();
    
    /// <summary>
    /// Finished bone tweeners in the current run; reset in Play and when all have finished.
    /// </summary>
    private int completeTweenerCount;
    
    void Start() {
        
        m_character = GetComponent<Character>();
        
        // The pose is sampled before Calculate runs on each bone.
        gameObject.SampleAnimation(animClip, 0.5f);
        
        foreach (Rigidbody rb in m_character.ragdollRigidBodies) {
            Tweener tw = rb.GetComponent<Tweener>();
            if(tw) {
                tw.Calculate(rb.transform, relativeTransform);
                
                // firstTweener is kept out of the list so it gets its own completion handler and
                // plays before the others.
                if(tw != firstTweener) {
                    m_tweeners.Add(tw);
                    tw.OnComplete = OnCompleteTweener;
                }
            }
        }
        
        if(firstTweener) {
            firstTweener.Calculate(firstTweener.transform, relativeTransform);
            firstTweener.OnComplete = OnCompleteFirstTweener;
        }

        // Update is empty, so enabled only records that Play has run.
        enabled = false;
    }
    
    void Update () {
    
    }
    
    public void Play() {
        enabled = true;
        
        completeTweenerCount = 0;
        
        Vector3 pos = relativeTransform.position;
        
        // Two one-sided limits are applied in order, and when both apply the right-border limit
        // wins.
        float leftBorder = Singleton<ScreenColliders>.Instance.bodyLeft.collider.bounds.min.x - borderMarginToRelTrans;
        if(pos.x > leftBorder) {
            pos.x = leftBorder;            
        }
        
        float rightBorder = Singleton<ScreenColliders>.Instance.bodyRight.collider.bounds.max.x + borderMarginToRelTrans;
        if(pos.x < rightBorder) {
            pos.x = rightBorder;            
        }
        
        // Only the x of the source positions changes; other bones keep their horizontal spacing by
        // adding their localPosition.x.
        Vector3 posTweener = firstTweener.sourcePosition;
        posTweener.x = pos.x;
        
        firstTweener.sourcePosition = posTweener;
        
        foreach (Tweener tw in m_tweeners) {
            posTweener = tw.sourcePosition;
            posTweener.x = pos.x + tw.localPosition.x;

            tw.sourcePosition = posTweener;
        }
        
        if(firstTweener) {
            firstTweener.Play();
        }
    }
    
    /// <summary>
    /// Second stage: the remaining tweeners start together once the first one finishes.
    /// </summary>
    public void OnCompleteFirstTweener() {
        foreach (Tweener tw in m_tweeners) {
            tw.Play();
        }
    }
    
    public void OnCompleteTweener() {
        completeTweenerCount++;
        
        if(completeTweenerCount >= m_tweeners.Count) {
            
            foreach (Tweener tw in m_tweeners) {
                tw.RetrieveParent();
            }
            
            firstTweener.RetrieveParent();
            
            completeTweenerCount = 0;
            
            // The root x follows where firstTweener ended, and offset is then added to all three
            // axes.
            Vector3 rootPos = m_character.transform.position;
            rootPos.x = firstTweener.transform.position.x;
            rootPos += offset;
            
            m_character.transform.position = rootPos;
            
            m_character.SetAnimState(Character.CharAnimState.CAS_IDLE, 0f);
        }
    }
    
    /// <summary>
    /// Stops the tweeners and restores parents without moving the root or changing the animation
    /// state.
    /// </summary>
    public void Stop() {
    	firstTweener.Stop();
        firstTweener.RetrieveParent();
        
        foreach (Tweener tw in m_tweeners) {
            tw.Stop();
            tw.RetrieveParent();
        }
    }
    
    private struct Orientation
    {
        public Vector3 position;
        
        public Quaternion rotation;
    }
}
