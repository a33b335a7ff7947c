using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spawns the swarm members and steers them toward m_target, using the parameter set chosen by the
/// current flocking state.
/// </summary>
public class FlockingSystem : MonoBehaviour 
{
	[SerializeField] 
	private GameObject m_flockPrefab; //better to do GameObject 1st for this kind of stuff,....cause a flock or a flocking system could be anything, a GO or a turtle, etc...
	
	[SerializeField] 
	public int m_numberOfFlocks;
	
	[SerializeField] 
	private Fighter m_parentFighter;
	
	public List<Flock> m_flocks = new List<Flock>();
	[SerializeField] 
	public Vector3 m_target;
	private Vector3 hadposition = new Vector3();
	
	[SerializeField] 
	private int m_currentState;
	[SerializeField] 
	private List<FlockingParameters> m_flockingStates = new List<FlockingParameters>();

	
	[System.Serializable]
	public class FlockingParameters
	{
		[SerializeField] 
		public float m_turningSmoothness;
		
		[SerializeField] 
		public float m_targetArrival;
		
		[SerializeField] 
		public float m_alignmentDistance;
		[SerializeField] 
		public float m_alignmentWeight;
		
		[SerializeField] 
		public float m_separationDistance;
		[SerializeField] 
		public float m_separationWeight;
		
		[SerializeField] 
		public float m_cohesionDistanceMin;
		[SerializeField] 
		public float m_cohesionDiscanceMax;
		[SerializeField] 
		public float m_cohesionWeight;
		
		[SerializeField] 
		public float m_speed;
		
		[SerializeField] 
		public float m_minHeight;
		[SerializeField] 
		public float m_maxHeight;
		[SerializeField] 
		public float m_clampingWeight;
		
		[SerializeField] 
		public bool m_hardClampActive;
		[SerializeField] 
		public float m_hardClampHeight;
		
		[SerializeField] 
		public bool m_stopFlocking;
	}
	
	void Start()
	{
		//create your flock units.
		for (int i = 0; i < m_numberOfFlocks; ++i)
		{
			GameObject instance = Object.Instantiate(m_flockPrefab) as GameObject;
			Flock flock = instance.GetComponent<Flock>();
			
			// A random offset of up to 0.1 per axis spreads the members apart, so their distances
			// start out non-zero.
			flock.transform.position = transform.position + new Vector3(Random.Range (-0.1f, 0.1f), Random.Range (-0.1f, 0.1f), Random.Range (-0.1f, 0.1f));
			flock.m_parentFlockingSystem = this;
			
			m_flocks.Add(flock);
		}
		
		SetColor(m_parentFighter.GetColor());
		
		m_target = transform.position;
		
		SetFlocksVisible(!m_parentFighter.GetHexcell().Occluded);
	}//_e_Function Start
	
	public void SetColor(Color c)
	{
		c.a = 1.0f;
		foreach (Flock flock in m_flocks)
		{
			flock.m_GraphicsObject.renderer.material.SetColor("_TintColor", c);
			flock.m_GraphicsObject.renderer.material.color = c;
		}
	}
	
	
	[SerializeField]
	public enum FlockingState
	{
			idle,
			attack,
			moving
	}
	
	public FlockingState CurrentFlockingState
	{
		// The state value is used as an index into m_flockingStates. That list needs entries for
		// idle, attack and moving, in enum order.
		get { return (FlockingState)m_currentState; }
		set { m_currentState = (int)value; }
	}
	
	void Update()
	{
		// The coroutine does the whole pass before its first yield, so the steering runs fully
		// every frame.
		StartCoroutine( UpdateFlock() );
	}//_e_Function Update
	
	
	public void SetFlocksVisible(bool visible)
	{
		for (int i = 0, max = m_flocks.Count; i < max; ++i)
		{
			m_flocks[i].gameObject.SetActive(visible);
		}
	}
	
	public void DestroyFlocks()
	{
		for (int i = 0, max = m_flocks.Count; i < max; ++i)
		{
			Object.Destroy(m_flocks[i].gameObject);			
		}

		m_flocks.Clear();
	}
	
	//if this needs to be runned fast, use a for instead of foreach, which are awfully slower than simple fors...
	private IEnumerator UpdateFlock()//_f_Function UpdateFlock
	{
		
		FlockingParameters cSParam = m_flockingStates[m_currentState];
		int i = 0;
		for (int max = m_flocks.Count; i < max && !cSParam.m_stopFlocking; ++i)
		{
						
			//desired direction would be the velocity of all boids towards 1 specific point.
			Vector3 desiredDirection = (m_target - m_flocks[i].transform.position);
			
			//getting future boid's diretion by averaging neighbours boid's direction
			
			Vector3 alignment = new Vector3(0.0f, 0.0f, 0.0f);
			Vector3 separation = new Vector3(0.0f, 0.0f, 0.0f);
			Vector3 cohesion = new Vector3(0.0f, 0.0f, 0.0f);
			
			
			
			foreach(Flock neightbour in m_flocks)
			{
				//separation
				Vector3 distance = neightbour.transform.position - m_flocks[i].transform.position;
				
				//removing my unit from the calculation
				if (neightbour != m_flocks[i])
				{
					alignment += neightbour.m_direction;
					alignment = alignment.normalized;
					
						separation -= distance.normalized;
						separation = separation.normalized;
					
					cohesion += distance.normalized;
					cohesion = cohesion.normalized;
				}
				
			}//_e_For neightbours in ml_flocks list
			
			// Each term is scaled by deltaTime and its weight, and only the direction of the sum
			// is kept afterwards.
			m_flocks[i].m_direction = m_flocks[i].m_direction * Time.deltaTime * cSParam.m_turningSmoothness + 
									  desiredDirection * Time.deltaTime * cSParam.m_targetArrival + 
									  separation * Time.deltaTime * cSParam.m_separationWeight +  
									  cohesion * Time.deltaTime * cSParam.m_cohesionWeight + 
									  alignment * Time.deltaTime * cSParam.m_alignmentWeight;
			
			//Clamping Y height control
			if (m_flocks[i].transform.position.y < cSParam.m_minHeight)
			{
				// Outside the height band the vertical part is replaced rather than added to,
				// which pushes the member back in.
				m_flocks[i].m_direction.y = cSParam.m_clampingWeight * Time.deltaTime;	
			}
			else if (m_flocks[i].transform.position.y > cSParam.m_maxHeight)
			{
				m_flocks[i].m_direction.y = -cSParam.m_clampingWeight * Time.deltaTime;
			}
			
			//fix height position for multitude units, like planes / light flyers.
			if (cSParam.m_hardClampActive)
			{
				// Hard clamp pins the local height and removes vertical motion.
				Vector3 newPosition = m_flocks[i].transform.localPosition;
				newPosition.y = cSParam.m_hardClampHeight;
				m_flocks[i].transform.localPosition = newPosition;
				m_flocks[i].m_direction.y = 0.0f;
			}//_e_if hardClampActive
			
			
			// Members with a direction length under 0.01 neither move nor turn, so facing never
			// gets a zero vector.
			if (m_flocks[i].m_direction.sqrMagnitude > 0.0001f)
			{
				m_flocks[i].m_direction = m_flocks[i].m_direction.normalized;
				Vector3 deltaPosition = m_flocks[i].m_direction * cSParam.m_speed * Time.deltaTime;
				m_flocks[i].transform.position += deltaPosition;
			
				//rotate
				m_flocks[i].transform.forward =	m_flocks[i].m_direction;
			}//_e_if dirlength is zero

		}//_e_for each animal
	
		yield return 0;
	}//_e_Function UpdateFlock
	
}//_e_Class Flocking
