using UnityEngine;

/// <summary>
/// Base for the structure on a hex cell. Energizing starts its construction; each construction
/// counts down ConstructionTime and then raises the level by one, up to the last level of its stats.
/// </summary>
public abstract class Building : Ownership {
    [SerializeField]
    protected AudioClip m_soundBuilt;

    protected float m_remainingConstructionTime;
    protected int m_maxLevel;

    private int m_cost;
    private bool m_inConstruction;
    private bool m_active;
    private HexCell m_parentHexcell;

    public int Cost {
        get { return m_cost; } set { m_cost = value; } }

    public bool InConstruction {
        get { return m_inConstruction; } }

    /// <summary>
    /// The number of levels in its stats; the last level is one less.
    /// </summary>
    public int GetMaxLevel() {
        return m_maxLevel;
    }

    public HexCell GetParentHexcell() {
        return m_parentHexcell;
    }

    public void SetParentHexcell(HexCell hexcell) {
        m_parentHexcell = hexcell;
    }

    /// <summary>
    /// An inactive building produces nothing; its GameObject stays active.
    /// </summary>
    public void SetActive(bool active) {
        m_active = active;
    }

    public bool IsActive() {
        return m_active;
    }

    /// <summary>
    /// Starts building the next level, unless one is already running or this is the last level;
    /// true when it started.
    /// </summary>
    public bool IncreaseBuildLevel() {
        if (m_inConstruction || GetLevel() >= m_maxLevel - 1)
            return false;

        m_inConstruction = true;
        m_remainingConstructionTime = ConstructionTime;
        return true;
    }

    public void IncreaseLevel() {
        m_level++;
        SetUpStats(m_level);
        OnLevelUp(this);
    }

    public override void Update() {
        base.Update();

        if (!m_inConstruction)
            return;

        m_remainingConstructionTime -= Time.deltaTime;
        ConstructionFeedBack();

        if (m_remainingConstructionTime <= 0) {
            m_inConstruction = false;
            ConstrutionFinished(this);
        }
    }

    public virtual void ConstructionFeedBack() {
    }

    public virtual void ConstrutionFinished(Ownership ownership) {
        IncreaseLevel();

        if (m_soundBuilt && ownership.GetLevel() == 1 && !GetParentHexcell().Occluded)
            audio.PlayOneShot(m_soundBuilt);
    }

    public virtual void OnLevelUp(Ownership owner) {
    }

    public void OnEnergized(Core core) {
        SetActive(true);

        if (GetLevel() == 0)
            IncreaseBuildLevel();
    }

    public void OnUnEnergized() {
        SetActive(false);
    }

    /// <summary>
    /// A destroyed building is an empty placeholder again: level 0 and its stats, nothing under
    /// construction.
    /// </summary>
    public override void OnKilled() {
        base.OnKilled();

        m_inConstruction = false;
        m_level = 0;
        SetUpStats(m_level);
    }
}
