/*
 * Declares fifteen stat kinds; the trailing StatCount equals 15, their number.
 */
using UnityEngine;

public enum StatType 
{
	Cost,
	UnitCreationCost,
	ResourceGeneration,
	MaxLife,
	ConstructionTime,
	MaxUnits,
	Speed,
	AttackRate,
	AttackRange,
	AttackDamage,
	ProjectileCount,
	Vision,
	CoreHealth,
	TerrainCost,
	Bounces,

	StatCount
}
