/*
 * Simulates touches with the left mouse button, in screen coordinates scaled to 0..2 on each axis.
 * A held touch continues while the pointer moves no more than m_maxMovementPerFrame per frame.
 * Otherwise it is released, counts release time, and is removed after m_maxTimeReleased. When the
 * button is down and no touch continued, a new touch is added with m_triggered set for that frame
 * only.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchController : MonoBehaviour
{
    [System.Serializable]
    public struct Touch
    {
        public Vector3 m_pos;
        public Vector3 m_worldPos;
        public Vector3 m_movement;
        public Vector3 m_totalMovement;

        public float m_time;
        public int m_pulses;

        public bool m_touched;
        public float m_releaseTime;

        public bool m_triggered;
        public bool m_toDelete;
    }

    [SerializeField]
    private float m_maxMovementPerFrame;

    [SerializeField]
    private float m_maxTimeReleased;

    [SerializeField]
    private List<Touch> m_touches = new List<Touch>();

    void UpdateTouches()
    {
        bool mousebuttonPressed = Input.GetMouseButton(0);
        // Dividing by half the screen size maps the pointer to 0..2; mouse x 960 on a 1920 wide
        // screen gives 1.
        Vector3 currentMousePosition = new Vector3((Input.mousePosition.x / (Screen.width / 2f)),
                                                    (Input.mousePosition.y / (Screen.height / 2f)),
                                                    0);

        //update touches 
        bool free = mousebuttonPressed;
        for (int i = 0, c = m_touches.Count; i < c; ++i)
        {
            Touch otherTouch = m_touches[i];

            Vector3 movement = currentMousePosition - otherTouch.m_pos;

            // A jump beyond the limit releases the touch, and because free stays true, a new touch
            // starts at the new position in the same frame. Once released, a touch never resumes.
            if (otherTouch.m_touched == true && mousebuttonPressed == true && movement.magnitude <= m_maxMovementPerFrame)
            {
                otherTouch.m_pos = currentMousePosition;
                otherTouch.m_movement = movement;
                otherTouch.m_totalMovement += movement;
                otherTouch.m_time += Time.deltaTime;

                free = false;
            }
            else
            {
                otherTouch.m_touched = false;
                otherTouch.m_releaseTime += Time.deltaTime;

                if (otherTouch.m_releaseTime > m_maxTimeReleased)
                {
                    otherTouch.m_toDelete = true;
                }
            }

            // Cleared on every existing touch, so only a touch added this frame reads as
            // triggered.
            otherTouch.m_triggered = false;

            // Touch is a struct, so the changed copy must be written back into the list.
            m_touches[i] = otherTouch;
        }

        //add free touch
        if (free)
        {
            Touch touch = new Touch();
            touch.m_pos = currentMousePosition;
            touch.m_movement = new Vector3(0, 0, 0);
            touch.m_totalMovement = new Vector3(0, 0, 0);
            touch.m_time = 0;
            touch.m_pulses = 1;
            touch.m_touched = true;
            touch.m_releaseTime = 0;
            touch.m_triggered = true;
            touch.m_toDelete = false;

            m_touches.Add(touch);
        }

        //remove touchs that are released
        for (int i = m_touches.Count - 1; i >= 0; --i)
        {
            if (m_touches[i].m_toDelete == true)
            {
                m_touches.RemoveAt(i);

                if (m_touches.Count == 0)
                    break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateTouches();
    }
}
