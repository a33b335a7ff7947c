/*
 * Unit-spawning factory whose per-level cost, unit cap, life and construction time come from the
 * FactoryPulsar stat table; the remaining construction time is zeroed at Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Factory_Pulsar : Factory {
    public override void Start() {
        base.Start();

        m_remainingConstructionTime = 0.0f;
    }

    public override void SetUpStats(int level) {
        base.SetUpStats(level);

        Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.FactoryPulsar, level);

        m_maxLevel = GameLogic.m_instance.m_stats.GetStatCount(OwnershipType.FactoryPulsar);

        Cost = Mathf.RoundToInt(stats[StatType.Cost]);
        MaxUnits = Mathf.RoundToInt(stats[StatType.MaxUnits]);
        MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
        ConstructionTime = stats[StatType.ConstructionTime];

        // Every SetUpStats call refills life to the new maximum.
        Life = MaxLife;
    }
}
