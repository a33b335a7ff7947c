/*
 * Works like the Pulsar factory but reads its cost, unit cap, life and construction time from the
 * FactoryStinger stat table.
 */
using System.Collections.Generic;
using UnityEngine;

public class Factory_Stinger : Factory {
    public override void Start() {
        base.Start();

        m_remainingConstructionTime = 0.0f;
    }

    public override void SetUpStats(int level) {
        base.SetUpStats(level);

        Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.FactoryStinger, level);

        // The level cap follows the stat count for FactoryStinger.
        m_maxLevel = GameLogic.m_instance.m_stats.GetStatCount(OwnershipType.FactoryStinger);

        Cost = Mathf.RoundToInt(stats[StatType.Cost]);
        MaxUnits = Mathf.RoundToInt(stats[StatType.MaxUnits]);
        MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
        ConstructionTime = stats[StatType.ConstructionTime];

        // Every SetUpStats call refills life to the new maximum.
        Life = MaxLife;
    }
}
