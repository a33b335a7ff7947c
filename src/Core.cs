using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The building at the centre of each cluster. Claimed by a builder, its first level energizes the
/// cluster for its player; resources pay for its next levels.
/// </summary>
public class Core : Building {
    private Builder m_builder;
    private float m_resources;

    public void SetBuilder(Builder builder) {
        m_builder = builder;
    }

    /// <summary>
    /// Once the resources cover the cost, they pay for the next level, when there is one and
    /// nothing is being built.
    /// </summary>
    public void GainResources(float resources) {
        m_resources += resources;

        if (m_resources >= Cost && IncreaseBuildLevel())
            m_resources -= Cost;
    }

    private List<HexCell> GetClusterHexcells() {
        WorldController world = GameLogic.m_instance.m_world;
        List<HexCell> hexcells = world.GetHexCells(GetParentHexcell().Coordinate, world.m_hexGroupSize);
        hexcells.Remove(GetParentHexcell());
        return hexcells;
    }

    public override void OnLevelUp(Ownership owner) {
        base.OnLevelUp(owner);

        if (GetLevel() != 1)
            return;

        foreach (HexCell hexcell in GetClusterHexcells()) {
            hexcell.Energize(this);
        }
    }

    /// <summary>
    /// The cluster is un-energized while the core still has its player; then it falls back to level
    /// 0, free for a builder to claim.
    /// </summary>
    public override void OnKilled() {
        foreach (HexCell hexcell in GetClusterHexcells()) {
            hexcell.UnEnergize(this);
        }

        base.OnKilled();
    }

    public override void SetUpStats(int level) {
        base.SetUpStats(level);

        Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.Core, level);

        m_maxLevel = GameLogic.m_instance.m_stats.GetStatCount(OwnershipType.Core);

        Cost = Mathf.RoundToInt(stats[StatType.Cost]);
        MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
        ConstructionTime = stats[StatType.ConstructionTime];

        Life = MaxLife;
    }
}
