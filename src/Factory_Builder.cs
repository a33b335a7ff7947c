/*
 * Factory variant whose timer never spawns anything. When construction finishes, it spawns one
 * unit without running the base construction-finished step, drops itself from the human player's
 * selection and turns its cell into a wall. It plays the build sound only at level 1 on a cell
 * that is not occluded.
 */
using System.Collections.Generic;
using UnityEngine;

public class Factory_Builder : Factory {
    public override void Start() {
        base.Start();

        m_remainingConstructionTime = 0.0f;
    }

    public override void GenerateUnit() {
        //don't :p
    }

    public override void ConstrutionFinished(Ownership ownership) {
        base.GenerateUnit();

        //Look which player is controller
        if (GetPlayer().GetComponent<PlayerController>()) {
            GetPlayer().GetComponent<PlayerController>().RemoveSelectedOwnership(this);
        }

        GetParentHexcell().SetCellType(HexcellType.Wall);

        if (m_soundBuilt && ownership.GetLevel() == 1 && !GetParentHexcell().Occluded)
            audio.PlayOneShot(m_soundBuilt);
    }

    public override void SetUpStats(int level) {
        base.SetUpStats(level);

        Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.FactoryBuilder, level);

        // m_maxLevel comes from the stat count for FactoryBuilder; unlike the other factories,
        // MaxUnits is not set here.
        m_maxLevel = GameLogic.m_instance.m_stats.GetStatCount(OwnershipType.FactoryBuilder);

        Cost = Mathf.RoundToInt(stats[StatType.Cost]);
        MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
        ConstructionTime = stats[StatType.ConstructionTime];

        Life = MaxLife;
    }
}
