/*
 * Moves the camera toward a target position each frame. Middle-button drag or a cursor near a
 * screen edge shifts the target on x and z, and the scroll wheel pushes it along the view
 * direction. Its height is clamped to 1..8 before the transform eases toward it.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {

    [SerializeField]
    private float m_screenMovementPercentage;

    [SerializeField]
    private float m_cameraSpeed;

    [SerializeField]
    private float m_marginCameraSpeed;

    [SerializeField]
    public Vector3 m_desiredCameraPosition;

    public Vector3 m_lastMousePosition = new Vector3();

	// Use this for initialization
	void Start () {
        m_desiredCameraPosition = this.transform.localPosition;
	}

    public void Shake() {
        transform.parent.gameObject.animation.CrossFade("Shake");
    }
	
	// Update is called once per frame
	void Update () {
        UpdateCameraMovement();
	}

    void UpdateCameraMovement() {
        // Uses fixedDeltaTime rather than deltaTime, so each frame moves by the same step whatever
        // the frame time, and the step becomes zero when timeScale is 0.
        float delta = Time.fixedDeltaTime * Time.timeScale;

        /*Mouse drag*/
        if (Input.GetMouseButtonDown(2)) {
            m_lastMousePosition = Input.mousePosition;
        }

        if (Input.GetMouseButton(2)) {
            Vector3 diff = Input.mousePosition - m_lastMousePosition;
            // Drag speed grows with target height, clamped to 1..10; for example y 4 with
            // m_cameraSpeed 0.5 gives a factor of 2.
            float heightFactor = Mathf.Clamp(m_desiredCameraPosition.y * m_cameraSpeed, 1, 10);

            m_desiredCameraPosition.x -= (diff.x) * delta * heightFactor;
            m_desiredCameraPosition.z -= (diff.y) * delta * heightFactor;
            m_lastMousePosition = Input.mousePosition;
        }
        /*Mouse drag*/
        else
        if (Input.mousePosition.x >= 0) { 
            // Edge scrolling applies only while the cursor is on the screen; with a percentage of
            // 0.1 and a width of 1000, x below 100 moves left and x above 900 moves right.
            if (Input.mousePosition.x <= Screen.width) {
                if (Input.mousePosition.y >= 0) {
                    if (Input.mousePosition.y <= Screen.height) {
                        if (Input.mousePosition.x < Screen.width*m_screenMovementPercentage) {
                            m_desiredCameraPosition.x -= m_marginCameraSpeed * delta;
                        }

                        if (Input.mousePosition.x > Screen.width *(1.0f - m_screenMovementPercentage)) {
                            m_desiredCameraPosition.x += m_marginCameraSpeed * delta;
                        }

                        if (Input.mousePosition.y < Screen.height * m_screenMovementPercentage) {
                            m_desiredCameraPosition.z -= m_marginCameraSpeed * delta;
                        }

                        if(Input.mousePosition.y > Screen.height * (1.0f - m_screenMovementPercentage)) {
                            m_desiredCameraPosition.z += m_marginCameraSpeed * delta;
                        }
                    }
                }
            }
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        m_desiredCameraPosition += transform.forward * scroll * 4;

        m_desiredCameraPosition.y = Mathf.Clamp(m_desiredCameraPosition.y, 1.0f, 8);

        // Lerp by delta closes that fraction of the remaining gap each frame, for example 0.02 of
        // it, which gives an eased approach rather than a jump.
        transform.localPosition = Vector3.Lerp(transform.localPosition, m_desiredCameraPosition, 1.0f*delta);
    }
}
