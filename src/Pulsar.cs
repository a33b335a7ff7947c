/*
 * Area attacker that hits every enemy in range at once. Each AttackRate interval,
 * UpdateOffensiveBehavior checks for enemies. If any are in range, it plays the Attack animation
 * and pauses movement. That animation's event then damages every enemy still in range and spawns a
 * particle copy. The flocks simply follow the unit's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pulsar : Fighter
{
	[SerializeField]
	private GameObject m_attackParticles;
	
	public void RegisterForAnimationCallbacks()
	{
		AnimationScript script = m_graphicsObject.GetComponent<AnimationScript>();
		script.OnAttackEvent += OnAnimationEvent_Attack;
		script.OnDieEvent += OnAnimationEvent_Die;
	}
	
	public void OnAnimationEvent_Attack()
	{
		// Enemies are queried again when the event fires, so only those still in range take
		// damage.
		List<Ownership> enemiesInRadius = GetEnemiesInRadius(AttackRange);
		foreach (Ownership enemy in enemiesInRadius)
		{
			Attack(enemy);
		}
		
		// Show Special Effect
		GameObject instance = Object.Instantiate(m_attackParticles) as GameObject;
		// Parenting at the local origin makes the effect follow the pulsar.
		instance.transform.parent = transform;
		instance.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		instance.SetActive(true);
		
		//Go back to Idle
		m_graphicsObject.animation.Blend("Idle");
	}
	
	public void OnAnimationEvent_Die()
	{
		Destroy(gameObject);
	}
	
	// Use this for initialization
	public override void Start()
	{
		base.Start();
		m_attackParticles.SetActive(false);
		RegisterForAnimationCallbacks();
	}
	
	// Update is called once per frame
	public override void Update()
	{
		base.Update();
		
		// The flocks swarm around the unit itself in every state.
		m_flockingSystem.m_target = transform.position;
	}
	
	public override void OnKilled()
	{
		m_graphicsObject.animation.Blend("Die");
	}

	public override float GetStat(StatType type, int level)
	{
		return GameLogic.m_instance.m_stats.GetStat(OwnershipType.Pulsar, type, level);
	}
	
	public override void UpdateOffensiveBehavior()
	{
		// Enemy Detection: Check if there's an enemy near.
		List<Ownership> enemiesInRadius = GetEnemiesInRadius(AttackRange);
		
		if (enemiesInRadius.Count > 0)
		{
			// Show Warning Cooldown/Charge for Attack
			m_graphicsObject.animation.Blend("Attack");
			// Movement pauses for the length of the Attack clip, so the charge-up plays in place.
			Stop(m_graphicsObject.animation.GetClip("Attack").length);
		
			//Flocking settings.
			m_flockingSystem.CurrentFlockingState = FlockingSystem.FlockingState.attack;
		}
		else
		{
			//Flocking settings.
			m_flockingSystem.CurrentFlockingState = FlockingSystem.FlockingState.idle;
		}
		
		// Moving overrides the attack or idle state set above, so this check has to come last.
		if (!this.Stopped && !ArrivedToTarget)
		{
			m_flockingSystem.CurrentFlockingState = FlockingSystem.FlockingState.moving;
		}
	}
	
	public override void Attack(Ownership toAttack)
	{
		base.Attack(toAttack);
		// Each enemy takes the full AttackDamage, and base.Attack also pauses and plays the fire
		// sound for each one.
		toAttack.ApplyDamage(AttackDamage);
	}
	
	public override void SetUpStats(int level)
	{
		base.SetUpStats(level);
		Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.Pulsar, level);
		//attributes updates.
		
		MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
		ConstructionTime = stats[StatType.ConstructionTime];
		AttackDamage = Mathf.RoundToInt(stats[StatType.AttackDamage]);
		AttackRate = stats[StatType.AttackRate];
		AttackRange = stats[StatType.AttackRange];
		MovementSpeed = stats[StatType.Speed];
		Life = MaxLife;
	}
}
