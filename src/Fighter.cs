/*
 * Abstract base for combat units whose visible body is a FlockingSystem swarm. Each frame Update
 * calls UpdateFeedback. Once the unit is dead, it waits for the Die animation, then destroys the
 * flocks and runs Unit's kill logic. While alive, it calls UpdateOffensiveBehavior once per
 * AttackRate interval. After arriving, it heads for the first enemy within one hex group.
 * Subclasses supply the feedback, offensive behaviour and attack effects.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Fighter : Unit 
{
	private float m_attackRate;
	private int m_attackDamage;
	private float m_attackRange;
	/// <summary>
	/// Seconds built up toward the next UpdateOffensiveBehavior call.
	/// </summary>
	public float m_offensiveBehaviorCurrentTime;
	
	private FigherUnitMode m_fighterMode;
	
	[SerializeField]
	protected FlockingSystem m_flockingSystem;
	
	[SerializeField] 
	protected AudioClip m_soundUnitFire;
	
	public float AttackRate
	{
		get { return m_attackRate; }
		set { m_attackRate = value; }
	}
	
	public int AttackDamage
	{
		get { return m_attackDamage; }
		set { m_attackDamage = value; }
	}
	
	public float AttackRange
	{
		get { return m_attackRange; }
		set { m_attackRange = value; }
	}

	public void OnDestroy()
	{
		// The flocking system spawns flocks as separate, unparented objects, so they are destroyed
		// here explicitly.
		m_flockingSystem.DestroyFlocks();	
	}
	
	public override void SetColor(Color color)
	{
		base.SetColor(color);
		
		m_flockingSystem.SetColor(color);
		
		m_sourceLineObject.SetColors(color, color);
	}
	
	public override void Start() 
	{
		base.Start();
		// The unit starts out not occluded, so its flocks are visible.
		OnOcclusionChanged(false);
	}
	
	public override void OnOcclusionChanged(bool occluded)
	{
		m_flockingSystem.SetFlocksVisible(!occluded);
	}
	
	// Update is called once per frame
	public override void Update()
	{
		base.Update();
		
		UpdateFeedback();
		
		if (!IsAlive())
		{
			// Unit's OnKilled runs only while Die is playing; the subclasses' OnKilled overrides
			// start that animation.
			if (m_graphicsObject.animation.IsPlaying("Die"))
			{
				m_flockingSystem.DestroyFlocks();
				base.OnKilled();
			}
			
			return;
		}
		
		m_offensiveBehaviorCurrentTime += Time.deltaTime;
		if (m_offensiveBehaviorCurrentTime > m_attackRate)
		{
			UpdateOffensiveBehavior();
			// Subtracting keeps the overshoot. With a rate of 1.0 and 1.02 seconds built up, 0.02
			// carries over. There is at most one call per frame.
			m_offensiveBehaviorCurrentTime -= m_attackRate;
		}
		
		if (m_arrivedToTarget)
		{
			// The search radius is the cell size times the hex group size.
			List<Ownership> enemiesInRadius = GetEnemiesInRadius(GameLogic.m_instance.m_world.m_hexcellSize * GameLogic.m_instance.m_world.m_hexGroupSize);
			if (enemiesInRadius.Count > 0)
			{
				MoveTo(GameLogic.m_instance.m_world.Vector3ToIntVector (enemiesInRadius[0].transform.position));
			}
		}
	}
	
	public virtual void UpdateFeedback(){}
	public virtual void UpdateOffensiveBehavior(){}
	
	public virtual void Attack(Ownership toAttack)
	{
		Stop(2.0f);
		LookTowardsHorizontal(toAttack.transform.position);
		// The fire sound plays only when a clip is assigned and the unit's current cell is not
		// occluded.
		if (m_soundUnitFire && CurrentHexcell != null && CurrentHexcell.Occluded == false)
		{
			audio.PlayOneShot(m_soundUnitFire);
		}
	}
}
