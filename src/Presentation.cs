/*
 * Slide deck driver. Arrow keys move a target position by m_slideDistance while keeping the slide
 * number between 1 and m_max_slides, and the slides container eases toward that target. The
 * gameplay video starts in Start and afterwards plays only on slide 4.
 */
using UnityEngine;

public class Presentation : MonoBehaviour
{
    public Animation m_cameraAnimation;
    public GameObject m_slides;
    public Vector3 m_slideDistance;

    public Vector3 m_desiredPosition;
    public int m_currentSlide = 1;
    public int m_max_slides;

    public PlayVideo m_gameplayVideo;

    void Start()
    {
        m_desiredPosition = m_slides.transform.position;
        m_gameplayVideo.Play();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (m_currentSlide < m_max_slides)
            {
                m_desiredPosition += m_slideDistance;
                m_currentSlide++;


                // Both directions start the video when landing on slide 4 and stop it on any other
                // slide.
                if (m_currentSlide == 4)
                {
                    m_gameplayVideo.Play();
                }
                else
                {
                    m_gameplayVideo.Stop();
                }
            
            }
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if (m_currentSlide > 1)
            {
                m_desiredPosition -= m_slideDistance;
                m_currentSlide--;

                if (m_currentSlide == 4)
                {
                    m_gameplayVideo.Play();
                }
                else
                {
                    m_gameplayVideo.Stop();
                }
            
            }
        }

        // Eases about 3 times deltaTime of the remaining distance per frame, so a slide change
        // glides instead of jumping.
        m_slides.transform.position = Vector3.Lerp(m_slides.transform.position, m_desiredPosition, 3 * Time.deltaTime);
    }
}
