/*
 * Swarm attacker whose flocks double as its health display: losing a share of life removes one
 * flock and its attack line. Update creates one line renderer per flock, steers the flocks in a
 * fan toward the first enemy in range and draws lines to the target. UpdateOffensiveBehavior hits
 * one random enemy per AttackRate interval, and Attack restarts the timer that UpdateFeedback uses
 * to narrow and hide the lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stinger : Fighter
{
	/// <summary>
	/// Full display time of the attack lines; 619 holds the time left.
	/// </summary>
	[SerializeField] private float m_attackRayVisibilityTime;
	public float m_attackRayCurrentVisibilityTime;
	
	/// <summary>
	/// Line i belongs to flock i; ApplyDamage removes the last entry of both lists together to keep
	/// them aligned.
	/// </summary>
	[SerializeField] private List<LineRenderer> m_fireFeedbackLineRenderers = new List<LineRenderer>();
	/// <summary>
	/// When not attacking, the flocks hover 0.5 above the unit.
	/// </summary>
	private Vector3 m_flockingOffsetTarget = new Vector3(0.0f, 0.5f, 0.0f);
	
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
		
		// Lines are built only if the flocking system already has flocks. Otherwise this list
		// stays empty and Update builds the lines later.
		if (m_fireFeedbackLineRenderers.Count == 0)
		{
			foreach (Flock flock in m_flockingSystem.m_flocks)
			{
				LineRenderer line = Object.Instantiate(flock.m_StingerLineAttack) as LineRenderer;
				line.transform.parent = transform;
				line.SetPosition(1, transform.position);
				m_fireFeedbackLineRenderers.Add(line);
			}
		}
		
		RegisterForAnimationCallbacks();
		
		m_unitExplosion.Stop();
	}
	
	// Update is called once per frame
	public override void Update()
	{
		if (m_fireFeedbackLineRenderers.Count == 0)
		{
			foreach (Flock flock in m_flockingSystem.m_flocks)
			{
				LineRenderer line = Object.Instantiate(flock.m_StingerLineAttack) as LineRenderer;
				// Each line is parented to its own flock here, while the lines built in Start are
				// parented to the unit.
				line.transform.parent = flock.transform;
				line.SetPosition(0, flock.transform.position);
				line.SetPosition(1, flock.transform.position);
				m_fireFeedbackLineRenderers.Add(line);
			}
		}
		
		base.Update();
		
		// During an attack the target is left alone, so it stays on the enemy set by Attack.
		if (m_flockingSystem.CurrentFlockingState != FlockingSystem.FlockingState.attack)
		{
			m_flockingSystem.m_target = transform.position + m_flockingOffsetTarget;
		}
		
		//do an enemy detection
		List<Ownership> enemiesInRadius = GetEnemiesInRadius(AttackRange);
			
		if (enemiesInRadius.Count > 0)
		{
			if (m_flockingSystem.CurrentFlockingState != FlockingSystem.FlockingState.attack)
			{
				//if the target was moving, dont snap from here there, since it can oscilate back to fast front
				m_flockingSystem.m_target = enemiesInRadius[0].transform.position;
			}
			
			//flocking system should go to the core/enemy instead of simply looking at it
			//to do that, we need another source (transform) to align the allies
			//correction; align the positions
			Vector3 directionToFlocks = transform.position - m_flockingSystem.m_target;
			
			Quaternion toLeft = new Quaternion();
			toLeft.SetEulerAngles(0.0f, -0.3f, 0.0f);
			// The offset is first turned -0.3 about Y, then each flock adds 0.1. With three flocks
			// they sit at -0.2, -0.1 and 0.0.
			directionToFlocks = toLeft * directionToFlocks;
			
			Quaternion toRight = new Quaternion();
			toRight.SetEulerAngles(0.0f, 0.1f, 0.0f);
			
			//flocking system should go to the core/enemy instead of simply looking at it
			//to do that, we need another source (transform) to align the allies
			for (int i = 0, max = m_flockingSystem.m_flocks.Count; i < max; ++i)
			{
				directionToFlocks = toRight * directionToFlocks;
				// Lerping by deltaTime moves each flock a fraction of the remaining gap per frame,
				// about 1/60 at 60 fps.
				m_flockingSystem.m_flocks[i].transform.position = Vector3.Lerp(m_flockingSystem.m_flocks[i].transform.position, 
																		   m_flockingSystem.m_target + directionToFlocks,
																   					Time.deltaTime);
			
				
				// The lines are indexed by flock, so this needs at least as many lines as flocks.
				LineRenderer lineRenderer = m_fireFeedbackLineRenderers[i];
				lineRenderer.enabled = true;
				lineRenderer.SetPosition(0, m_flockingSystem.m_flocks[i].transform.position);
				lineRenderer.SetPosition(1, m_flockingSystem.m_target);
			}
			
			m_flockingSystem.CurrentFlockingState = FlockingSystem.FlockingState.attack;
		}
		else
		{
			m_flockingSystem.CurrentFlockingState = FlockingSystem.FlockingState.idle;
		}
		
		// Moving overrides attack or idle, so it has to be checked last.
		if (!this.Stopped && !ArrivedToTarget)
		{
			m_flockingSystem.CurrentFlockingState = FlockingSystem.FlockingState.moving;
		}
	}
	
	public override float GetStat(StatType type, int level)
	{
		return GameLogic.m_instance.m_stats.GetStat(OwnershipType.Stinger, type, level);
	}
	
	
	public override void UpdateFeedback()
	{
		m_attackRayCurrentVisibilityTime -= Time.deltaTime;
		
		if (m_attackRayCurrentVisibilityTime <= 0.0f)
		{
			foreach (LineRenderer line in m_fireFeedbackLineRenderers)
			{
				// Once the timer runs out, every line is hidden.
				line.renderer.enabled = false;
			}
		}
		else
		{
			// Width shrinks linearly from 0.05 to 0. With a full time of 0.5 and 0.25 left, the
			// width is 0.025.
			float width = (m_attackRayCurrentVisibilityTime / m_attackRayVisibilityTime);
			
			width *= 0.05f;
			foreach (LineRenderer line in m_fireFeedbackLineRenderers)
			{
				line.SetWidth(width, width);
			}
			
		}
	}
	
	public override void OnKilled()
	{
		m_graphicsObject.animation.Blend("Die");
	}
	
	public override void UpdateOffensiveBehavior()
	{
		List<Ownership> enemiesInRadius = GetEnemiesInRadius(AttackRange);
		if (enemiesInRadius.Count == 0) return;// no enemies, done here.
		
		// The upper bound of the integer Random.Range is exclusive, so any enemy index can be
		// picked.
		int rndEnemy = Random.Range(0, enemiesInRadius.Count);
		Attack(enemiesInRadius[rndEnemy]);
	}
	
	public override void Attack(Ownership toAttack)
	{
		base.Attack(toAttack);
		
		toAttack.ApplyDamage(AttackDamage);
		
		m_flockingSystem.m_target = toAttack.transform.position;
		
		for (int i = 0, max = m_flockingSystem.m_flocks.Count; i < max; ++i)
			m_flockingSystem.m_flocks[i].transform.forward = (m_flockingSystem.m_target - m_flockingSystem.m_flocks[i].transform.position).normalized;
		
		// Resets the fade timer so the lines reappear at full width.
		m_attackRayCurrentVisibilityTime = m_attackRayVisibilityTime;
	}
	
	public override void ApplyDamage(int damage)
	{
		// Life is split evenly across the flocks. With MaxLife 100 and 5 flocks, each holds 20.
		// Taking 10 damage from 45 drops the bucket from 2 to 1, which removes one flock.
		int amountHitPerFlock = MaxLife/m_flockingSystem.m_numberOfFlocks;
		Debug.Log(amountHitPerFlock);
		int currentLife = Life/amountHitPerFlock;
		base.ApplyDamage(damage);
		int newLife = Life/amountHitPerFlock;
		
		// A hit that crosses several buckets at once still removes only one flock.
		if (currentLife != newLife)
		{
			// The explosion is placed at the last flock before that flock is destroyed.
			m_unitExplosion.transform.position = m_flockingSystem.m_flocks[m_flockingSystem.m_flocks.Count-1].transform.position;
			// The flock is removed even when the explosion is not shown on an occluded cell.
			if (!CurrentHexcell.Occluded)
			{
				m_unitExplosion.Play();
			}
			Destroy(m_flockingSystem.m_flocks[m_flockingSystem.m_flocks.Count-1].gameObject);
			m_flockingSystem.m_flocks.RemoveAt(m_flockingSystem.m_flocks.Count-1);
			Destroy(m_fireFeedbackLineRenderers[m_fireFeedbackLineRenderers.Count-1].gameObject);
			m_fireFeedbackLineRenderers.RemoveAt(m_fireFeedbackLineRenderers.Count-1);
		}
	}
	
	public override void SetUpStats(int level)
	{
		base.SetUpStats(level);
		Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.Stinger, level);
		//attributes updates.
		
		MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
		ConstructionTime = stats[StatType.ConstructionTime];
		AttackDamage = Mathf.RoundToInt(stats[StatType.AttackDamage]);
		AttackRate = stats[StatType.AttackRate];
		AttackRange = stats[StatType.AttackRange];
		MovementSpeed = stats[StatType.Speed];
		// Resetting Life to MaxLife keeps the life buckets in line with the full flock count.
		Life = MaxLife;
	}
}
