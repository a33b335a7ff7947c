/*
 * Holds balance numbers for each kind of building and unit as a table from OwnershipType to
 * StatType to a list whose index is the level. CreateStats fills and checks the table; until it
 * runs the table is empty and lookups fail. GetStat reads one value and falls back to 0.
 * GetStatCount reports the number of levels, and GetLevelStats flattens one level into a
 * StatType-to-value map.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OwnershipsStats
{
	/// <summary>
	/// Level lists must be equally long within an ownership type, since the level index is shared
	/// across all of that type's stats.
	/// </summary>
	Dictionary<OwnershipType, Dictionary<StatType, List<float> > > m_stats = new Dictionary<OwnershipType, Dictionary<StatType, List<float> > >();

	/// <summary>
	/// Leaves the table empty; CreateStats has to be called before any lookup.
	/// </summary>
	public OwnershipsStats()
	{
	 
	}

	/// <summary>
	/// Fills the statistics' table.
	/// </summary>
	public void CreateStats()
	{
		#region Build stats
		// Dictionary.Add throws on a duplicate key, so CreateStats can only run once per instance.
		m_stats.Add(OwnershipType.Core, new Dictionary<StatType, List<float>>());
		m_stats.Add(OwnershipType.FactoryBuilder, new Dictionary<StatType, List<float>>());
		m_stats.Add(OwnershipType.FactoryPulsar, new Dictionary<StatType, List<float>>());
		m_stats.Add(OwnershipType.FactoryStinger, new Dictionary<StatType, List<float>>());
		m_stats.Add(OwnershipType.Wall, new Dictionary<StatType, List<float>>());
		m_stats.Add(OwnershipType.Builder, new Dictionary<StatType, List<float>>());
		m_stats.Add(OwnershipType.Pulsar, new Dictionary<StatType, List<float>>());
		m_stats.Add(OwnershipType.Stinger, new Dictionary<StatType, List<float>>());
		#region Core
		// Core has three levels, 0 to 2; for example GetStat(Core, Vision, 2) returns 60.
		m_stats[OwnershipType.Core][StatType.Cost]		= new List<float>(){ 0, 5, 7 }; 
		m_stats[OwnershipType.Core][StatType.CoreHealth]	= new List<float>(){ 0, 0.075f, 0.1f };//%
		m_stats[OwnershipType.Core][StatType.ConstructionTime]	= new List<float>(){ 0, 850, 1700}; //Time to build
		m_stats[OwnershipType.Core][StatType.Vision]	= new List<float>(){ 10, 25, 60};  //radius
		m_stats[OwnershipType.Core][StatType.MaxLife]	= new List<float>(){ 0, 150, 250};
		#endregion
		#region FactoryBuilder
		// FactoryBuilder has two levels.
		m_stats[OwnershipType.FactoryBuilder][StatType.Cost]		= new List<float>(){ 5, 10 }; 
		m_stats[OwnershipType.FactoryBuilder][StatType.ConstructionTime]		= new List<float>(){ 0, 300 }; 
		m_stats[OwnershipType.FactoryBuilder][StatType.Vision]		= new List<float>(){ 60, 90 }; 
		m_stats[OwnershipType.FactoryBuilder][StatType.MaxUnits]		= new List<float>(){ 0, 1};
		m_stats[OwnershipType.FactoryBuilder][StatType.MaxLife]	= new List<float>(){ 0, 1000};
		#endregion
		#region FactoryPulsar
		// FactoryPulsar and FactoryStinger each have four levels.
		m_stats[OwnershipType.FactoryPulsar][StatType.Cost]		= new List<float>(){ 1, 2, 2, 2 }; 
		m_stats[OwnershipType.FactoryPulsar][StatType.MaxUnits]		= new List<float>(){ 0, 1, 2, 3 };
		m_stats[OwnershipType.FactoryPulsar][StatType.ConstructionTime]		= new List<float>(){ 0, 175, 225, 300 }; 
		m_stats[OwnershipType.FactoryPulsar][StatType.Vision]		= new List<float>(){ 20, 30, 60, 150 }; 
		m_stats[OwnershipType.FactoryPulsar][StatType.MaxLife]		= new List<float>(){ 0, 55, 95, 100 };
		#endregion
		#region FactoryStinger
		m_stats[OwnershipType.FactoryStinger][StatType.Cost]		= new List<float>(){ 1, 3, 3, 3 }; 
		m_stats[OwnershipType.FactoryStinger][StatType.MaxUnits]		= new List<float>(){ 0, 1, 2, 3 };
		m_stats[OwnershipType.FactoryStinger][StatType.ConstructionTime]		= new List<float>(){ 0, 150, 200, 300 }; 
		m_stats[OwnershipType.FactoryStinger][StatType.Vision]		= new List<float>(){ 15, 45, 80, 190 }; 
		m_stats[OwnershipType.FactoryStinger][StatType.MaxLife]		= new List<float>(){ 0, 60, 105, 105 };
		#endregion
		#region Wall
		// Wall has two levels.
		m_stats[OwnershipType.Wall][StatType.Cost]		= new List<float>(){ 1, 0}; 
		m_stats[OwnershipType.Wall][StatType.ConstructionTime]		= new List<float>(){ 0, 400}; 
		m_stats[OwnershipType.Wall][StatType.Vision]		= new List<float>(){ 20, 20}; 
		m_stats[OwnershipType.Wall][StatType.MaxLife]		= new List<float>(){ 0, 150};
		#endregion
		#region Builder
		// Builder, Pulsar and Stinger have three levels and no Cost row.
		m_stats[OwnershipType.Builder][StatType.ConstructionTime]		= new List<float>(){ 200, 300, 400}; 
		m_stats[OwnershipType.Builder][StatType.Vision]		= new List<float>(){ 20, 50, 90}; 
		m_stats[OwnershipType.Builder][StatType.TerrainCost]		= new List<float>(){ 0.2f, 0.2f, 0.2f};
		m_stats[OwnershipType.Builder][StatType.MaxLife]		= new List<float>(){ 30, 40, 50};
		m_stats[OwnershipType.Builder][StatType.Speed]		= new List<float>(){ 0.5f, 0.5f, 0.5f};
		#endregion
		#region Pulsar
		m_stats[OwnershipType.Pulsar][StatType.AttackDamage]		= new List<float>(){ 10, 10, 10}; 
		m_stats[OwnershipType.Pulsar][StatType.ConstructionTime]		= new List<float>(){ 50, 100, 100}; 
		m_stats[OwnershipType.Pulsar][StatType.AttackRange]		= new List<float>(){ 1.6f, 1.7f, 1.85f}; 
		m_stats[OwnershipType.Pulsar][StatType.Vision]		= new List<float>(){ 15, 30, 45}; 
		m_stats[OwnershipType.Pulsar][StatType.TerrainCost]		= new List<float>(){ 1, 1, 1}; 
		m_stats[OwnershipType.Pulsar][StatType.AttackRate]		= new List<float>(){ 1, 1, 1}; 
		m_stats[OwnershipType.Pulsar][StatType.MaxLife]		= new List<float>(){ 50, 60, 70};
		m_stats[OwnershipType.Pulsar][StatType.Speed]		= new List<float>(){ 0.8f, 0.8f, 0.8f};

		#endregion
		#region Stinger
		// Stinger is the only type with a Bounces row.
		m_stats[OwnershipType.Stinger][StatType.AttackDamage]		= new List<float>(){ 10, 10, 10}; 
		m_stats[OwnershipType.Stinger][StatType.ConstructionTime]		= new List<float>(){ 50, 100, 150}; 
		m_stats[OwnershipType.Stinger][StatType.AttackRange]		= new List<float>(){ 1.7f, 1.85f, 2.1f}; 
		m_stats[OwnershipType.Stinger][StatType.Vision]		= new List<float>(){ 17, 35, 45}; 
		m_stats[OwnershipType.Stinger][StatType.TerrainCost]		= new List<float>(){ 0.8f, 0.8f, 0.8f}; 
		m_stats[OwnershipType.Stinger][StatType.AttackRate]		= new List<float>(){ 2, 2, 2}; 
		m_stats[OwnershipType.Stinger][StatType.Bounces]		= new List<float>(){ 1, 3, 5}; 
		m_stats[OwnershipType.Stinger][StatType.MaxLife]		= new List<float>(){ 40, 50, 60};
		m_stats[OwnershipType.Stinger][StatType.Speed]		= new List<float>(){ 1, 1, 1};
		#endregion
		#endregion
		//We want to verify
		foreach(KeyValuePair<OwnershipType, Dictionary<StatType, List<float> > > p in m_stats)//for every OwnershipType
		{
			// Takes the first stat's list length as the reference. At the first mismatch it logs
			// one error for that type and stops checking it; nothing is corrected.
			int prev = -1;
			foreach(KeyValuePair<StatType, List<float> > l in p.Value)//for every StatType
			{
				if(prev == -1) prev = l.Value.Count;
				if(prev != l.Value.Count)
				{
					Debug.LogError(p.Key + " has not the same amount of levels in all the categories of stats");
					break;
				}
			}
		}
	}
	/// <summary>
	/// Public method, used by other scripts, to get the stats indicated
	/// </summary>
	public float GetStat(OwnershipType ownershipType, StatType statType, int level)
	{
		// A missing type, a missing stat or an out-of-range level all land in the catch, which
		// logs and returns 0; for example GetStat(Wall, Bounces, 0) gives 0.
		try{
				return m_stats[ownershipType][statType][level];
		}catch{Debug.LogError("Trying to get unexistent stat '" + statType + "' for '" + ownershipType + "' of level '"+ level + "'"); return 0;}
	}
	public int GetStatCount(OwnershipType ownershipType)
	{
		// Counts levels from the Cost row. Builder, Pulsar and Stinger have no Cost row, so for
		// them this lookup throws; it is not caught here.
		Dictionary<StatType, List<float> > sType = m_stats[ownershipType];
		return sType[StatType.Cost].Count;
	}


	/// <summary>
	/// Public method, used by other scripts, to get the stats indicated
	/// </summary>
	public Dictionary<StatType, float> GetLevelStats(OwnershipType ownershipType, int level)
	{
		// Copies every stat of one level. GetLevelStats(Wall, 1) gives Cost 0, ConstructionTime
		// 400, Vision 20 and MaxLife 150. An out-of-range level throws, unlike GetStat.
		Dictionary<StatType, float> result = new Dictionary<StatType, float>();
		foreach(KeyValuePair<StatType, List<float> > p in m_stats[ownershipType])
		{
			result[p.Key] = p.Value[level];
		}
		return result;
	}
}
