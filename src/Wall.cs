/*
 * Building that grows its cell's graphics from the original scale toward a tall construction scale
 * while it is built at level 0. It raises its level when construction finishes and disables the
 * cell's node in the world on level-up. When it is killed, the cell returns to its original scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wall : Building {
    /// <summary>
    /// Static, so every wall shares one construction scale.
    /// </summary>
    [SerializeField]
    private static Vector3 m_constructionScale = new Vector3(0.95f, 3.0f, 0.95f);

    [SerializeField]
    private int m_maxUnits;

    public int MaxUnits {
        get { return m_maxUnits; }
        set { m_maxUnits = value; }
    }

    public override void OnLevelUp(Ownership owner) {
        base.OnLevelUp(owner);

        GameLogic.m_instance.m_world.UnableHexcellNode(GetParentHexcell());
    }

    public override void Start() {
        base.Start();

        m_remainingConstructionTime = 0;
    }

    public override void ConstructionFeedBack() {
        if (GetLevel() != 0)
            return;

        HexCell targetHexCell = GetParentHexcell();
        // The fraction of construction time still remaining; with 1 of 4 seconds left, the scale
        // is 75% of the way to m_constructionScale.
        float factor = m_remainingConstructionTime / ConstructionTime;

        targetHexCell.GraphicsObject.transform.localScale = Vector3.Lerp(HexCell.m_originalScale, m_constructionScale, 1f - factor);
    }

    public override void OnKilled() {
        base.OnKilled();

        GetParentHexcell().GraphicsObject.transform.localScale = HexCell.m_originalScale;
    }

    public override void SetUpStats(int level) {
        base.SetUpStats(level);

        Dictionary<StatType, float> stats = GameLogic.m_instance.m_stats.GetLevelStats(OwnershipType.Wall, level);

        m_maxLevel = GameLogic.m_instance.m_stats.GetStatCount(OwnershipType.Wall);

        Cost = Mathf.RoundToInt(stats[StatType.Cost]);
        MaxLife = Mathf.RoundToInt(stats[StatType.MaxLife]);
        ConstructionTime = stats[StatType.ConstructionTime];

        Life = MaxLife;
    }

    public override void ConstrutionFinished(Ownership ownership) {
        //Level up
        IncreaseLevel();

        // The cell's animation is stopped and the scale is set to the full construction size, so
        // it ends exactly at the target rather than at the last lerp step.
        GetParentHexcell().GraphicsObject.animation.Stop();
        GetParentHexcell().GraphicsObject.transform.localScale = m_constructionScale;

        if (m_soundBuilt && ownership.GetLevel() == 1 && !GetParentHexcell().Occluded)
            audio.PlayOneShot(m_soundBuilt);
    }
}
