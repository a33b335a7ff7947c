/*
 * Per-boid data: graphics, current heading, attack line template and owning flocking system.
 */
using UnityEngine;

public class Flock : MonoBehaviour 
{
	public GameObject m_GraphicsObject;
	
	public Vector3 m_direction = new Vector3(0.0f, 0.0f, 0.0f);
	
	public LineRenderer m_StingerLineAttack;
	
	[SerializeField]
	public FlockingSystem m_parentFlockingSystem;
	
}
