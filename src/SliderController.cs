/*
 * Turns the first screen touch into slide, tap and end events and forwards each one to every
 * registered ISlideListener. A gesture starts on Began. Moved frames report a slide once the
 * finger is farther than minDistSlide from the start. The gesture ends when maxTimeSlide runs out
 * or on any other phase.
 */
using UnityEngine;
using System.Collections.Generic;

public class SliderController : MonoBehaviour, ISlideSender
{
    public float maxTimeSlide;
    public float minDistSlide;

    /// <summary>
    /// Listeners are called in the order they were added. Adding the same listener twice makes it
    /// receive every event twice.
    /// </summary>
    private List<ISlideListener> m_listeners = new List<ISlideListener>();

    private Vector3 m_startSlidePos;
    private Vector3 m_currSlidePos;
    private bool m_isDown;
    private bool m_isSliding;
    private float m_startTimeSlide;

    private bool[] m_isDownArr = new bool[12];
    private bool[] m_isSlidingArr = new bool[12];

    public void AddListener(ISlideListener listener)
    {
        m_listeners.Add(listener);
    }

    public void RemoveListener(ISlideListener listener)
    {
        m_listeners.Remove(listener);
    }

    public void NotifySlideBegin(Vector3 pos)
    {
        m_listeners.ForEach(p => p.OnSlideBegin(pos));
    }

    public void NotifySlide(Vector3 startPos, Vector3 currPos, SliderTouch touch)
    {
        m_listeners.ForEach(p => p.OnSlide(startPos, currPos, touch));
    }

    public void NotifySlideEnd(Vector3 pos)
    {
        m_listeners.ForEach(p => p.OnSlideEnd(pos));
    }

    public void NotifyTap(Vector3 pos)
    {
        m_listeners.ForEach(p => p.OnTap(pos));
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            TouchProcessing(Input.touches[0]);
        }
    }

    private void TouchProcessing(Touch touch)
    {
        if (touch.phase == TouchPhase.Began)
        {
            m_startSlidePos = touch.position;
            // realtimeSinceStartup ignores Time.timeScale, so the time limit still runs while the
            // game is paused.
            m_startTimeSlide = Time.realtimeSinceStartup;
            m_isDown = true;
            m_isSliding = false;

            NotifySlideBegin(m_startSlidePos);
        }
        else if (m_isDown)
        {
            if (touch.phase == TouchPhase.Moved)
            {
                // With maxTimeSlide 0.5, a move at 0.6 s ends the gesture without a tap. Later
                // frames are then ignored until the next Began.
                if ((Time.realtimeSinceStartup - m_startTimeSlide) > maxTimeSlide)
                {
                    m_isDown = false;
                    NotifySlideEnd(touch.position);

                    return;
                }

                m_currSlidePos = touch.position;
                float dist = Vector3.Distance(m_startSlidePos, m_currSlidePos);
                // For example, with minDistSlide 20, a start at (100,100) and a move to (130,140)
                // gives a distance of 50, so a slide is sent. This repeats on every later Moved
                // frame, not just once.
                if (dist > minDistSlide)
                {
                    var t = new SliderTouch();
                    t.idTouch = touch.fingerId;
                    t.beginTime = Time.time;
                    // beginPos and beginTime hold the current frame's position and time, not the
                    // gesture start.
                    t.beginPos = touch.position;

                    NotifySlide(m_startSlidePos, m_currSlidePos, t);

                    m_isSliding = true;
                }
            }
            else
            {
                // Any phase other than Moved ends the gesture, including Stationary; it is a tap
                // only if it never slid past minDistSlide.
                m_isDown = false;
                if (!m_isSliding)
                {
                    // The tap and the end event report Input.mousePosition rather than the touch
                    // position.
                    NotifyTap(Input.mousePosition);
                }
                NotifySlideEnd(Input.mousePosition);

                m_isSliding = false;
            }
        }
    }
}
