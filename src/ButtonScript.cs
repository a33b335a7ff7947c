/*
 * Turns a scene object into a clickable button: each frame Update raycasts from the cursor, keeps
 * this frame's and the previous frame's inside and mouse-down flags, tints the renderer with the
 * idle, hover or pressed color, and plays sounds. A click fires m_onClick when the left button is
 * released over the button after being held there. The query methods read the same two-frame
 * flags, so they are meaningful only after Update has run in that frame.
 */
using UnityEngine;

public class ButtonScript : MonoBehaviour {
    public delegate void OnClickEvent(ButtonScript caller);

    public LayerMask m_guiLayerMask;

    private bool m_inside;
    private bool m_previouslyInside;

    private bool m_mouseDown;
    private bool m_previouslyMouseDown;

    public Color m_idleColor;
    public Color m_overColor;
    public Color m_pressedColor;

    public bool m_enabled = true;

    public OnClickEvent m_onClick;

    [SerializeField]
    private AudioClip m_soundHover;

    [SerializeField]
    private AudioClip m_soundAccept;

    [SerializeField]
    private Camera m_customCamera;

    public bool IsMouseInside() { return m_inside; }

    public bool OnEnter() { return !m_previouslyInside && m_inside == true; }
    public bool OnExit() {  return m_previouslyInside && m_inside == false; }

    public bool OnClick() {  return m_mouseDown == true && m_previouslyMouseDown == false && m_inside == true; }

    public bool OnMouseDown() { return m_inside && m_mouseDown; }
    public bool OnMouseUp() { return m_inside && !m_mouseDown && m_previouslyMouseDown; }

	// Use this for initialization
	void Start () {
	    
	}

    public void SetCallback(OnClickEvent onClickCallback) {
        m_onClick = onClickCallback;
    }
	
	// Update is called once per frame
	void Update () {
        // With no callback or while disabled nothing is sampled, so the flags and the color keep
        // their last values.
        if (m_onClick == null || !m_enabled)
            return;

        m_previouslyInside = m_inside;
        m_inside = InsideButton(Input.mousePosition);


        if (m_inside) {
            // Mouse state is sampled only while the cursor is inside, so after leaving,
            // m_mouseDown keeps the value it had on the last inside frame.
            m_previouslyMouseDown = m_mouseDown;
            m_mouseDown = Input.GetMouseButton(0);

            if (!m_previouslyInside)
                audio.PlayOneShot(m_soundHover);

            if (m_onClick != null)
                if (!m_mouseDown && m_previouslyMouseDown && m_previouslyInside) {
                    m_onClick(this);
                    audio.PlayOneShot(m_soundAccept);
                }

            if (!m_mouseDown) {
                renderer.material.color = m_overColor;
            }
            else {
                renderer.material.color = m_pressedColor;
            }
        }
        else {
            renderer.material.color = m_idleColor;
        }
    }

    public bool InsideButton(Vector2 position) {
        //Raycast from camera
        Ray ray;
        if (m_customCamera) {
            ray = m_customCamera.ScreenPointToRay(InputController.m_instance.GetCursorPosition());
        }
        else {
            ray = InputController.m_instance.GetRayToWorld();
        }

        RaycastHit hit;
        
        // True only when the first collider hit within m_guiLayerMask belongs to this object, so
        // another collider on that mask in front of the button blocks it.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_guiLayerMask)) {
            if (hit.collider.gameObject == this.gameObject) {
                return true;
            }
        }

        return false;
    }

    private void SetText(string text) {
        TextMesh tm = GetComponentInChildren<TextMesh>();

        tm.text = text;
    }
}
