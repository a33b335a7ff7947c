using UnityEngine;

public class Vortex : MonoBehaviour {


    private float m_currentRotation;

    [SerializeField]
    private float m_currentRotationSpeed;

    [SerializeField]
    private Renderer m_affectedRenderer;

    [SerializeField]
    private Vector3 m_acceleration;

    [SerializeField]
    private Vector3 m_velocity;


	// Use this for initialization
	void Start () {
        // ToEuler returns radians, while the Update loop feeds this value to Quaternion.Euler as
        // degrees, so it is turned into degrees here.
        m_currentRotation = this.transform.rotation.ToEuler().y * Mathf.Rad2Deg;
	}
	
	// Update is called once per frame
	void Update () {
        m_currentRotation += m_currentRotationSpeed * Time.deltaTime;

        // The 180 degree x flip is applied every frame, and only the y rotation accumulates.
        transform.localRotation = Quaternion.Euler(180, m_currentRotation, 0);

        Color c = m_affectedRenderer.material.color;
	}
}
