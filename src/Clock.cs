/*
 * Countdown dial: SetTime starts the timer and a grow-in, and each Update turns the needle by the
 * fraction of time left. At zero it raises OnClockEnd and starts a shrink-out. The scaling is
 * driven by Fancy through m_showState, where 1 grows, -1 shrinks and 0 is idle.
 */
using UnityEngine;

public class Clock : MonoBehaviour {
    public delegate void ClockFunction(Clock clock);

    private float m_time;
    private float m_totalTime;

    private bool m_showClock;

    [SerializeField]
    private GameObject m_needleRotor;

    private int m_showState;
    private float m_fancySpeed = 5f;

    public event ClockFunction OnClockEnd;

    public void SetTime(float seconds) {
        m_time = m_totalTime = seconds;
        m_showClock = true;
        m_showState = 1;
    }

    void ShowClock() {
        m_time -= Time.deltaTime;

        if (m_time <= 0) {
            m_showClock = false;
            m_showState = -1;
            if(OnClockEnd != null)
                OnClockEnd(this);
        }
        else {
            // The needle angle is the remaining fraction times 360 plus 90; with half the time
            // left it is 270 degrees.
            m_needleRotor.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, (m_time / m_totalTime) * 360 + 90));
        }
    }

    public void HideClock() {
        m_showClock = false;
        this.transform.localScale = new Vector3(0, 0, 0);
    }

    void Fancy() {
        float scale = transform.localScale.x + m_showState * m_fancySpeed * Time.deltaTime;

        transform.localScale = new Vector3(scale, scale, scale);

        // Scale is not clamped, so it stops at the first value that reaches or passes 0 or 1.
        if (scale <= 0 || scale >= 1) {
            m_showState = 0;
        }
    }

	// Update is called once per frame
	void Update () {
        renderer.enabled = m_showClock;

        if(m_showClock)
            ShowClock();

        if(m_showState != 0)
            Fancy();
	}
}
