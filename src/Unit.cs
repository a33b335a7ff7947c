/*
 * Base for units that walk across hex cells and steer along a path. MoveTo(HexCell) records the
 * start and target cells and sets the pathfinding result to Waiting. Each Update then calls
 * UpdateMovement, which continues the terrain's A* search with persisted open and closed lists
 * until it succeeds. The path is turned into world waypoints that the unit follows one at a time,
 * blending its target direction with the flocking vectors last computed by UpdateFlocking.
 * Removing a world hexcell kills the unit if it stands on that cell, and otherwise resets the
 * search or replans. The current cell's occlusion toggles the graphics object.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Unit : Ownership
{

	[SerializeField]
	private float m_movementSpeed;
	[SerializeField]
	protected LineRenderer m_sourceLineObject;
	[SerializeField]
	private Factory m_sourceFactory;
	private bool m_stopped = false;
	private float m_timeStopped = 0f;

	/// <summary>
	/// Remembered so that a removed cell on the path can trigger replanning toward the same target.
	/// </summary>
	private HexCell m_lastTargetHexcell = null;
	private HexCell m_lastStartHexcell = null;


	Vector3 m_targetPosition = new Vector3();

	/// <summary>
	/// Squared horizontal distance; 0.0005 means within about 0.022 units of a waypoint counts as
	/// arrived.
	/// </summary>
	float m_minSqrDistance = 0.0005f;

	/// <summary>
	/// Starts true so that a freshly spawned unit counts as already at its destination.
	/// </summary>
	protected bool m_arrivedToTarget = true;

	public float MovementSpeed {
		get { return m_movementSpeed; }
		set { m_movementSpeed = value; }
	}
	public bool ArrivedToTarget {
		get { return m_arrivedToTarget; }
	}
	
	[SerializeField]
	protected GameObject m_graphicsObject;
	private HexCell m_currentHexcell;
	
	public HexCell CurrentHexcell { get { return m_currentHexcell; } }

	/// <summary>
	/// Kept across frames so the search can resume; an empty closed list tells ComputeOptimalPath
	/// to start over.
	/// </summary>
	List<StaticTerrain<HexCell>.ListElement> m_openList = new List<StaticTerrain<HexCell>.ListElement>();
	List<StaticTerrain<HexCell>.ListElement> m_closedList = new List<StaticTerrain<HexCell>.ListElement>();

	/// <summary>
	/// Both lists are filled from the same search result; the world list loses each waypoint as it
	/// is reached, while the coordinate list keeps the whole path for the removal check.
	/// </summary>
	List<Vector3> m_movementPath = new List<Vector3>();
	List<IntVector2> m_movementHexagonPath = new List<IntVector2>();
	/// <summary>
	/// Starts as Succeeded, so no search runs until a MoveTo call sets it to Waiting.
	/// </summary>
	StaticTerrain<HexCell>.AStar_Result m_pathfindingResult = StaticTerrain<HexCell>.AStar_Result.AStar_Result_Succeeded;
	
	public ParticleSystem m_unitExplosion;
	public Factory SourceFactory { get { return m_sourceFactory; } set { m_sourceFactory = value; }}

	/// <summary>
	/// Reads false and ignores writes when there is no line renderer; Select and UnSelect drive it.
	/// </summary>
	public bool ShowLineToFactory {
		get { return m_sourceLineObject && m_sourceLineObject.enabled; }
		set { if(m_sourceLineObject) m_sourceLineObject.enabled = value; }
	}

	public bool Stopped { get { return m_stopped; } set { m_stopped = value; } }

	[SerializeField]
	protected AudioClip m_soundUnitSpawn;
	[SerializeField]
	protected AudioClip m_soundUnitDie;
	[SerializeField]
	protected AudioClip m_soundUnitMove;
	
	public override  void Select()
	{
		base.Select();

		ShowLineToFactory = true;
	}

	public override void UnSelect()
	{
		base.UnSelect();

		ShowLineToFactory = false;
	}



	/// <summary>
	/// Raised by UpdateMovement only when the unit comes to rest on its final waypoint.
	/// </summary>
	public event OwnershipHexcellEvent OnUnitArrivedDestination;
	public delegate void OwnershipHexcellEvent(Ownership owner, HexCell hexcell);

	Vector3 m_targetVector = new Vector3();

	Vector3 m_faceTo = new Vector3(0f, 0f, 1f);

	/// <summary>
	/// The target is flattened to the unit's height so only yaw changes. Each call turns 10% of the
	/// remaining angle, and Update reapplies m_faceTo every frame, so the turn eases in over
	/// several frames.
	/// </summary>
	public void LookTowardsHorizontal(Vector3 position)
	{
		m_faceTo = position;
		Quaternion from = transform.rotation;
		transform.LookAt(new Vector3(position.x, transform.position.y, position.z));
		Quaternion to = transform.rotation;

		transform.rotation = Quaternion.Lerp(from, to, 0.1f);
	}

	public virtual void SetColor(Color color)
	{
		m_graphicsObject.renderer.material.color = color;
	}
	public virtual Color GetColor()
	{
		return m_graphicsObject.renderer.material.color;
	}
	
	public abstract float GetStat(StatType type, int level);

	public override void Start()
	{
		base.Start();

		// Unsubscribed in OnDie, which is itself attached to OnOwnershipDied below.
		GameLogic.m_instance.m_world.OnHexcellDestroyed += WorldTerrain_HexcellRemoved;
		
		m_targetPosition = transform.position;

		OnOwnershipDied += OnDie;

		m_currentHexcell = GameLogic.m_instance.m_world.GetHexCell(transform.localPosition);


		if(m_soundUnitSpawn && !m_currentHexcell.Occluded)
		{
			audio.PlayOneShot(m_soundUnitSpawn);
		}
	}

	public virtual void WorldTerrain_HexcellRemoved(HexCell hexcell)
	{
		HexCell myHexcell = GameLogic.m_instance.m_world.GetHexCell(transform.position);

		if(myHexcell == hexcell)
		{
			Debug.Log("Destroying unit because standing on destruction hexagon: " + this);
			// Deals damage equal to the remaining Life.
			ApplyDamage(Life);
			return;
		}
		
		// If the removed node appears in either search list, both lists are cleared; the empty
		// closed list makes the next search restart. The loop breaks right after clearing, so the
		// cleared list is not iterated further.
		foreach(StaticTerrain<HexCell>.ListElement element in m_closedList)
		{
			if(element.toIndex_ == hexcell.TerrainNode || element.fromIndex_ == hexcell.TerrainNode)
			{
				m_closedList.Clear();
				m_openList.Clear();
				break;
			}
		}
		foreach(StaticTerrain<HexCell>.ListElement element in m_openList)
		{
			if(element.toIndex_ == hexcell.TerrainNode || element.fromIndex_ == hexcell.TerrainNode)
			{
				m_closedList.Clear();
				m_openList.Clear();
				break;
			}
		}
		// A removed cell on the planned route forces a replan toward the last target; MoveTo sets
		// the result back to Waiting.
		foreach(IntVector2 intVector in m_movementHexagonPath)
		{
			if(intVector.x == hexcell.Coordinate.x && intVector.y == hexcell.Coordinate.y)
			{
				m_movementPath.Clear();
				m_movementHexagonPath.Clear();
				MoveTo(m_lastTargetHexcell);
				break;
			}
		}

	}

	public virtual void OnOcclusionChanged(bool occluded)
	{

	}

	public override void Update()
	{
		base.Update();

		IntVector2 vect = GameLogic.m_instance.m_world.Vector3ToIntVector(transform.position);

		Vector3 origin = GameLogic.m_instance.m_world.IntVectorToVector3(vect);

		// The current cell is updated only within about 0.45 units (sqrt 0.2) of a cell centre, so
		// it keeps the previous cell while the unit crosses between cells.
		if((origin - transform.position).sqrMagnitude < 0.2f)
		{

			HexCell hexcell = GameLogic.m_instance.m_world.GetHexCell(vect);
			
			m_currentHexcell = hexcell;
		}


		if(IsAlive())
		{
			UpdateMovement();

			

			// Four points: the unit, 25% and 75% of the way to the factory, and the factory.
			if(m_sourceLineObject != null && m_sourceLineObject.enabled)
			{
				m_sourceLineObject.SetPosition(0, transform.position);
				
				m_sourceLineObject.SetPosition(1, Vector3.Lerp(transform.position, m_sourceFactory.transform.position, 0.25f));
				m_sourceLineObject.SetPosition(2, Vector3.Lerp(transform.position, m_sourceFactory.transform.position, 0.75f));
				
				m_sourceLineObject.SetPosition(3, m_sourceFactory.transform.position);
			}

				
		}

		if(m_currentHexcell)
		{
			// Graphics are toggled only when visibility differs, so OnOcclusionChanged fires once
			// per change.
			if(m_currentHexcell.Occluded && m_graphicsObject.gameObject.activeSelf)
			{
				m_graphicsObject.gameObject.SetActive(false);
				OnOcclusionChanged(true);
			}

			else if(!m_currentHexcell.Occluded && !m_graphicsObject.gameObject.activeSelf)
			{
				m_graphicsObject.gameObject.SetActive(true);
				OnOcclusionChanged(false);
			}

		}
		else
		{
			// A unit with no current cell is treated as off the map and takes its full MaxLife as
			// damage.
			ApplyDamage(MaxLife);
		}

		LookTowardsHorizontal(m_faceTo);

	}

	static float m_separationWeight = 0.2f;
	static float m_cohesionWeight = 0.1f;
	static float m_alignmentWeight = 0.1f;
	static float m_targetWeight = 0.6f;

	Vector3 m_separationVector = new Vector3();
	Vector3 m_cohesionVector = new Vector3();
	Vector3 m_alignmentVector = new Vector3();

	public void UpdateFlocking()
	{
		// Only units of the same player within 2 units are counted as neighbours.
		List<Unit> units = GetPlayer().GetUnitsInRadius(transform.position, 2f);

		m_separationVector.Set(0f, 0f, 0f);
		m_cohesionVector.Set(0f, 0f, 0f);
		m_alignmentVector.Set(0f, 0f, 0f);

		foreach(Unit unit in units)
		{
			if(unit == this)
				continue;

			if(!unit.IsAlive())
				continue;

			if(!unit.gameObject.activeSelf)
				continue;

			m_separationVector += (transform.position - unit.transform.position).normalized;

			// Adds the negative of the running separation sum, so cohesion points back toward the
			// neighbours.
			m_cohesionVector += -m_separationVector;

			m_alignmentVector += unit.transform.forward;
		}

		// With no neighbours the vectors stay zero, since normalizing a zero vector gives zero,
		// and only the target direction steers.
		m_separationVector = m_separationVector.normalized;
		m_cohesionVector = m_cohesionVector.normalized;
		m_alignmentVector = m_alignmentVector.normalized;

	}

	public virtual void OnDie(Ownership owner)
	{
		GameLogic.m_instance.m_world.OnHexcellDestroyed -= WorldTerrain_HexcellRemoved;
	}

	public override void OnAction(HexCell hexcell)
	{
		// Starting a new move also clears any timed stop.
		MoveTo(hexcell);
		m_stopped = false;
		m_timeStopped = 0.0f;
		hexcell.GraphicsObject.animation.Blend("MovementClick");

		if(m_soundUnitMove && !m_currentHexcell.Occluded)
		{
			audio.PlayOneShot(m_soundUnitMove);
		}
	}

	public override void OnKilled()
	{
		if(m_soundUnitDie && m_currentHexcell && !m_currentHexcell.Occluded)
		{
			// The sound plays through the building on the current cell, since the unit's own
			// object is destroyed right after.
			m_currentHexcell.GetCreatedBuilding().audio.PlayOneShot(m_soundUnitDie);
		}

		Destroy(gameObject);



	}

	/// <summary>
	/// The default float.MaxValue keeps the unit stopped until Stopped is cleared or OnAction runs.
	/// </summary>
	public void Stop(float time = float.MaxValue)
	{
		Stopped = true;
		m_timeStopped = time;
	}

	private void UpdateMovement()
	{
		if(m_currentHexcell)
		{
			Vector3 localPosition = transform.localPosition;
			// Places the unit on the top face of its cell: a cell at y 0 with a y scale of 2 puts
			// the unit at y 1.
			localPosition.y = m_currentHexcell.GraphicsObject.transform.localPosition.y + (m_currentHexcell.GraphicsObject.transform.localScale.y * 0.5f);
			transform.localPosition = localPosition;

		}

		if(m_stopped)
		{
			// While stopped, neither pathfinding nor movement runs.
			m_timeStopped -= Time.deltaTime;
			if(m_timeStopped <= 0f)
			{
				Stopped = false;
			}
			return;
		}

		if(m_pathfindingResult == StaticTerrain<HexCell>.AStar_Result.AStar_Result_Waiting)
		{
			// A null start or target, including one passed through MoveTo(int, int), ends the
			// search here as Failed.
			if(m_lastStartHexcell == null || m_lastTargetHexcell == null)
			{
				m_pathfindingResult = StaticTerrain<HexCell>.AStar_Result.AStar_Result_Failed;
				return;
			}

			// Called once per frame while Waiting, continuing the search from the persisted lists.
			m_pathfindingResult = GameLogic.m_instance.m_world.m_staticTerrain.ComputeOptimalPath(m_lastStartHexcell.TerrainNode, m_lastTargetHexcell.TerrainNode, m_closedList.Count == 0, 10, GameLogic.m_instance.m_world.DistanceHeuristic, 1.0f, ref m_closedList, ref m_openList);

			if(m_pathfindingResult == StaticTerrain<HexCell>.AStar_Result.AStar_Result_Succeeded)
			{
				List<HexCell> result = GameLogic.m_instance.m_world.m_staticTerrain.RetrieveValidPath(m_closedList);
				m_movementPath.Clear();
				m_movementHexagonPath.Clear();
				foreach(HexCell element in result)
				{
					m_movementHexagonPath.Add(element.Coordinate);
					m_movementPath.Add(element.transform.position);
				}
				
				// The first path cell is the start cell, so it is dropped and the unit heads for
				// the second; a path of one cell sets no waypoint.
				if(m_movementPath.Count > 1)
				{
					m_arrivedToTarget = false;
					m_movementPath.RemoveAt(0);
					MoveTo(m_movementPath[0]);
				}
			}
		}

		m_targetVector = m_targetPosition - transform.localPosition;
		// The height is ignored because y follows the cell height above.
		m_targetVector.y = 0f;

		bool previousArrival = m_arrivedToTarget;

		m_arrivedToTarget = m_targetVector.sqrMagnitude < m_minSqrDistance;
		
		if(!m_arrivedToTarget)
		{

			// Weights are target 0.6, separation 0.2, alignment 0.1 and cohesion 0.1. The sum is
			// normalized, so the step is always deltaTime times speed: with speed 3 at 0.02 s per
			// frame the unit moves 0.06 units.
			Vector3 movementDirection = m_targetVector.normalized * m_targetWeight;
			movementDirection += m_alignmentVector.normalized * m_alignmentWeight;
			movementDirection += m_cohesionVector.normalized * m_cohesionWeight;
			movementDirection += m_separationVector.normalized * m_separationWeight;

			transform.localPosition = transform.localPosition + (movementDirection.normalized * Time.deltaTime * m_movementSpeed);

			LookTowardsHorizontal(transform.position + movementDirection);
		}

		// Reaching a waypoint pops it and targets the next one, which sets the arrival flag back
		// to false. Only after the last waypoint does the flag stay true, so the event below
		// fires.
		if(m_arrivedToTarget && m_movementPath.Count > 0)
		{
			m_movementPath.RemoveAt(0);
			if(m_movementPath.Count > 0)
			{
				MoveTo(m_movementPath[0]);
			}
		}
		
		// Fires only on the transition into arrival, not on every frame the unit stays there, and not
		// while the path to a new target is still being searched.
		if(OnUnitArrivedDestination != null && previousArrival != m_arrivedToTarget && m_arrivedToTarget && m_pathfindingResult != StaticTerrain<HexCell>.AStar_Result.AStar_Result_Waiting)
		{
			OnUnitArrivedDestination(this, GetHexcell());
		}
	}

	/// <summary>
	/// Sets a direct waypoint without starting a path search; UpdateMovement uses it for each path
	/// step.
	/// </summary>
	public void MoveTo(Vector3 position)
	{
		m_targetPosition = position;
		m_arrivedToTarget = false;
	}

	public void MoveTo(IntVector2 intVector)
	{
		MoveTo(intVector.x, intVector.y);
	}

	public void MoveTo(int x, int z)
	{
		HexCell hexcell = GameLogic.m_instance.m_world.GetHexCell(new IntVector2(x, z));

		if(hexcell == null)
		{
			// MoveTo(HexCell) below overwrites this with Waiting, and the null target is then
			// turned into Failed on the next update.
			m_pathfindingResult = StaticTerrain<HexCell>.AStar_Result.AStar_Result_Failed;
		}

		MoveTo(hexcell);
	}

	public void MoveTo(HexCell hexcell)
	{
		// The coordinate path is not cleared here, so it keeps the previous route until a new
		// search succeeds.
		m_openList.Clear();
		m_closedList.Clear();
		m_movementPath.Clear();
		m_lastTargetHexcell = hexcell;
		m_arrivedToTarget = false;

		IntVector2 currentHexCellCoordinates = GameLogic.m_instance.m_world.Vector3ToIntVector(transform.localPosition);
		m_lastStartHexcell = GameLogic.m_instance.m_world.GetHexCell(currentHexCellCoordinates);

		if(m_lastStartHexcell == null)
		{
			m_pathfindingResult = StaticTerrain<HexCell>.AStar_Result.AStar_Result_Failed;
		}

		// This overrides the Failed above; a null start ends as Failed on the next UpdateMovement
		// instead.
		m_pathfindingResult = StaticTerrain<HexCell>.AStar_Result.AStar_Result_Waiting;
	}

	public List<Ownership> GetEnemiesInRadius(float radius)
	{
		List<Ownership> result = new List<Ownership>();

		// Collects the ownerships of every other player within the radius of the unit's local
		// position.
		foreach(GameObject gameObject in GameLogic.m_instance.m_players)
		{
			PlayerBase player = gameObject.GetComponent<PlayerBase>();

			if(player == GetPlayer())
				continue;

			result.AddRange(player.GetOwnershipsInRadius(transform.localPosition, radius));
		}

		return result;
	}

}
