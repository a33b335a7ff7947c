/*
 * Base for buildings that spawn units. Once the building is active and above level 0, Update
 * counts down and calls GenerateUnit while fewer than MaxUnits units are alive. Each spawned unit
 * is owned by the player, colored from the parent cell and sent to m_SpawningHexCell, which
 * OnAction moves. Units are tracked in m_activeUnits through their death event, and when this
 * building's own death event fires, all of them are killed.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Factory : Building {
    [SerializeField]
    private GameObject m_toCreateUnit;

    [SerializeField]
    private int m_maxUnits;

    [SerializeField]
    private float m_timeToGenerateUnit;

    [SerializeField]
    private List<Unit> m_activeUnits = new List<Unit>();

    public HexCell m_SpawningHexCell;

    [SerializeField]
    public AudioClip m_flagSetAudio;

    public int MaxUnits { 
        get { return m_maxUnits; } set { m_maxUnits = value;} }

    public int ActiveUnitCount {
        get { return m_activeUnits.Count; }
    }

    public override void Awake() {
        base.Awake();

        m_SpawningHexCell = GetParentHexcell();
    }

    public override void OnLevelUp(Ownership owner) {
        base.OnLevelUp(owner);
    }

    public override void ConstrutionFinished(Ownership ownership) {
        base.ConstrutionFinished(ownership);
    }

    private void DestroyActiveUnits() {
        // Iterates over a copy so the loop still works if killing a unit removes it from
        // m_activeUnits through ReportDead.
        List<Unit> copy = new List<Unit>();
        copy.AddRange(m_activeUnits);

        foreach (Unit u in copy) {
            u.SourceFactory = null;
            u.ApplyDamage(u.Life);
        }
    }

    public void OnOwnershipDestroyed(Ownership ownership) {
        DestroyActiveUnits();
    }

    public override void Start () {
        base.Start();

        // Subscribing here makes DestroyActiveUnits run whenever this building's OnOwnershipDied
        // event is raised.
        OnOwnershipDied += OnOwnershipDestroyed;
    }
	public override void Update () {
        base.Update();

        if (!IsActive() || GetLevel() == 0)
            return;

        m_timeToGenerateUnit -= Time.deltaTime;

        // The first spawn waits for the serialized starting time. After that the timer resets to 5
        // seconds even when the unit cap is reached, so a full factory checks again every 5
        // seconds.
        if (m_timeToGenerateUnit < 0) { //Every five seconds
            m_timeToGenerateUnit = 5f;

            if (ActiveUnitCount < MaxUnits)
                GenerateUnit();
        }


	}

    public void AddActiveUnit(Unit unit) {
        m_activeUnits.Add(unit);
    }

    public void RemoveActiveUnit(Unit unit) {
        if(m_activeUnits.Contains(unit))
            m_activeUnits.Remove(unit);
    }

    public virtual void GenerateUnit() {

        Unit unit = (Instantiate(m_toCreateUnit) as GameObject).GetComponent<Unit>();

        unit.transform.parent = GetPlayer().transform;
		unit.transform.localPosition = this.transform.position;

        unit.SetColor(GetParentHexcell().TargetColor);

        GetPlayer().GainOwnership(unit);

        AddActiveUnit(unit);
        // Paired with AddActiveUnit so the list shrinks when the unit's death event fires.
        unit.OnOwnershipDied += ReportDead;

        unit.SourceFactory = this;

        unit.MoveTo(m_SpawningHexCell);
    }

    private void ReportDead(Ownership deadUnit) {
        Unit unit = deadUnit as Unit;

        if (!unit) {
            Debug.LogError("Cast error");
            return;
        }


        RemoveActiveUnit(unit);
    }

    public override void OnDisable() {
        base.OnDisable();
    }

    public override void Select() {
        base.Select();

        //switch on the lines :3
        foreach (Unit unit in m_activeUnits) {
            unit.ShowLineToFactory = true;
        }
    }

    public override void UnSelect() {
        base.UnSelect();

        //switch off the lines :3
        foreach (Unit unit in m_activeUnits) {
            unit.ShowLineToFactory = false;
        }
    }

    public override void OnAction(HexCell hexcell) {
        base.OnAction(hexcell);

        if (GetPlayer() == null)
            return;

        // Choosing the factory's own cell keeps the current spawning cell.
        if (hexcell == GetParentHexcell())
            return;

        m_SpawningHexCell = hexcell;
        if(m_flagSetAudio)
            audio.PlayOneShot(m_flagSetAudio);
    }
}
