/*
 * Draws a drag rectangle from the left mouse button. While the button is held, the mouse ray hits
 * a horizontal plane at height 1; the press point is the first corner and the current point the
 * second. The object centers itself between them and scales to their spans, and it is hidden once
 * the button is up.
 */
using UnityEngine;

public class SelectionPlane : MonoBehaviour 
{
    Vector3 m_firstPoint = new Vector3();
    Vector3 m_secondPoint = new Vector3();
    Plane m_floorPlane = new Plane(new Vector3(0, 1, 0), new Vector3(0, 1, 0));

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update() 
    {
        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            float distance = 0;
            // A miss returns before the renderer is touched, so the rectangle keeps last frame's
            // state.
            if (m_floorPlane.Raycast(ray, out distance) == false)
                return;

            Vector3 point = ray.GetPoint(distance);

            // True only on the press frame, so the first corner stays fixed for the rest of the
            // drag.
            if (Input.GetMouseButtonDown(0))
            {
                m_firstPoint = point;
            }

            m_secondPoint = point;

            Vector3 localPosition = (m_secondPoint + m_firstPoint) * 0.5f;
            transform.localPosition = localPosition;

            Vector3 spriteScale = new Vector3(1,1,1);

            spriteScale.x = Mathf.Abs(m_secondPoint.x -m_firstPoint.x);
            spriteScale.y = Mathf.Abs(m_secondPoint.z - m_firstPoint.z);

            transform.localScale = spriteScale;

            renderer.enabled = true;
        }
        else
        {
            renderer.enabled = false;
        }

        if (Input.GetMouseButtonUp(0))
        {
        }
	}
}
