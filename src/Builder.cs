/*
 * Builder unit that claims neutral cores and spins three decorative objects around itself.
 * OnAction moves it to the clicked cell, and an unowned core sets the state to
 * LookingForConquering. The arrival callback from Unit then either claims the core, which makes
 * the builder Established, or drops back to Idle. Death is two steps: OnKilled starts the Die
 * animation, and that animation's event destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Builder : Unit 
{
	[SerializeField]
	private BuilderState m_currentState;

	[SerializeField]
	private List<GameObject> m_neutrons;
	/// <summary>
	/// Angle in radians that grows by 3 per second, so one full orbit takes about 2.1 seconds.
	/// </summary>
	private float m_neutronRotation;
	
	public BuilderState State
	{
		get { return m_currentState; }
	}
	
	public void RegisterForAnimationCallbacks()
	{
		AnimationScript script = m_graphicsObject.GetComponent<AnimationScript>();
		script.OnDieEvent += OnAnimationEvent_Die;
	}
	
	public void OnAnimationEvent_Die()
	{
		Destroy(gameObject);
	}
	
	// Use this for initialization
	public override void Start()
	{
		base.Start();
		// Arrivals are routed through OnBuilderArrived, which is the only place a core gets
		// claimed.
		OnUnitArrivedDestination += OnBuilderArrived;

		RegisterForAnimationCallbacks();
	}
	
	public void ChangeState(BuilderState newState)
	{
		m_currentState = newState;
	}
	
	public override void OnAction(HexCell hexcell)
	{
		switch (m_currentState)
		{
		case BuilderState.Idle:
		case BuilderState.LookingForConquering:
		case BuilderState.Conquering:
			{
				MoveTo(hexcell);
				// The move is issued whatever the target is; the state only records whether the
				// trip should end in a conquest.
				if (hexcell.GetCellType() == HexcellType.Core)
				{
					
					// Only a core with no owner starts a conquest; any other target leaves the
					// state as it was.
					if (hexcell.GetCreatedBuilding().GetPlayer() == null)
					{
						ChangeState(BuilderState.LookingForConquering);
						Debug.Log("Builder looking for core", this);
					}
				}
			}break;
		
		case BuilderState.Established:
			break;
		}
	}
	
	public override void OnKilled()
	{
		m_graphicsObject.animation.Blend("Die");
	}
	
	public void OnBuilderArrived(Ownership ownership, HexCell hexcell)
	{
		switch (m_currentState)
		{
		case BuilderState.LookingForConquering:
			{
				// An occupied cell or a cell that is not a core cancels the conquest and returns
				// to Idle.
				if (hexcell.IsOccupied())
				{
					ChangeState(BuilderState.Idle);
				}
				else if (hexcell.GetCellType() != HexcellType.Core)
				{
					ChangeState(BuilderState.Idle);
				}
				else
				{
					Core core = hexcell.GetCreatedBuilding() as Core;
					GetPlayer().GainOwnership(core);
					ChangeState(BuilderState.Established);				

					// The core is linked back to this builder after ownership passes to the
					// builder's player.
					core.SetBuilder(this);
					// Only a level-0 core has its build level raised here; a core that already has
					// a level keeps it.
					if (core.GetLevel() == 0)
					{
						core.IncreaseBuildLevel();
					}
				}
			}break;
		}
	}
	
	// Update is called once per frame
	public override void Update()
	{
		base.Update();
		
		m_neutronRotation += Time.deltaTime * 3.0f;
		float sin = Mathf.Sin(m_neutronRotation);
		float cos = Mathf.Cos(m_neutronRotation);
		float radius = 1.0f;


		// The neutrons share one angle but orbit in the XY, YZ and ZX planes. At angle 0 they sit
		// at (0,1,0), (0,0,1) and (1,0,0).
		Vector3 neutronPosition = m_neutrons[0].transform.localPosition;
		neutronPosition.x = sin * radius;
		neutronPosition.y = cos * radius;
		neutronPosition.z = 0.0f;
		m_neutrons[0].transform.localPosition = neutronPosition;
		
		// The vector is reused, so each block sets all three components to keep values from the
		// previous neutron out.
		neutronPosition.y = -sin * radius;
		neutronPosition.z = cos * radius;
		neutronPosition.x = 0.0f;
		m_neutrons[1].transform.localPosition = neutronPosition;
		
		neutronPosition.z = sin * radius;
		neutronPosition.x = cos * radius;
		neutronPosition.y = 0.0f;
		
		
		m_neutrons[2].transform.localPosition = neutronPosition;
	}
		
	public override float GetStat(StatType type, int level)
	{
		return GameLogic.m_instance.m_stats.GetStat(OwnershipType.Builder, type, level);
	}

	public override void SetUpStats(int level)
	{
		base.SetUpStats(level);
		Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.Builder, level);
		//attributes updates.
		
		MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
		ConstructionTime = stats[StatType.ConstructionTime];
		MovementSpeed = stats[StatType.Speed];
		// Setting Life to MaxLife after a level change fully heals the builder.
		Life = MaxLife;
	}
}
