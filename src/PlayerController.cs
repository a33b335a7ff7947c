/*
 * Runs the local player's input and feedback each frame. It fades a skybox tint back toward a
 * target color and refreshes fog of war on a timer. A held select button becomes a drag rectangle
 * on a horizontal plane, and its release becomes a click or box selection of the player's own
 * units and buildings. Selections live in m_selectedOwnerships: adding a finished building draws
 * cost slots around it and, for a factory, a spawn line and flag, while removing or clearing
 * destroys the slots. The move button passes the hovered hex cell to each selected ownership's
 * OnAction, and attack and death events flash the skybox red.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : PlayerBase
{
    public enum PlayerControllerState
    {
        Idle,
    }

    /// <summary>
    /// Idle is the only value and also the enum default, so Update takes the Idle branch even
    /// before Start calls ChangeState.
    /// </summary>
    private PlayerControllerState m_state;

    /// <summary>
    /// Horizontal plane through height 0.25; pointer rays are cast against it both for the drag
    /// rectangle and for finding the hovered hex cell.
    /// </summary>
    public Plane m_selectionPlane = new Plane(new Vector3(0, 1, 0), new Vector3(0, 0.25f, 0));
    public Vector3 m_planeFirstPoint = new Vector3(); //equanto se mantem o botao pressionado
    /// <summary>
    /// Follows the pointer every frame while select is held; with m_planeFirstPoint it gives the
    /// two opposite corners of the drag rectangle.
    /// </summary>
    public Vector3 m_planeSecondPoint = new Vector3();
    public GameObject m_selectionQuad;
    public GameObject m_feedbackSelection;

    /// <summary>
    /// May hold units and buildings; AddSelectedOwnership keeps it free of duplicates.
    /// </summary>
    public List<Ownership> m_selectedOwnerships = new List<Ownership>();
    public IntVector2 m_overHexagonCoordinate = new IntVector2();
    public HexCell m_overHexcell;
    /// <summary>
    /// Copied from m_overHexcell at the start of each UpdateGetFocusedHexcell, so comparing the two
    /// tells whether the pointer stayed on the same cell.
    /// </summary>
    public HexCell m_previousOverHexcell;
    /// <summary>
    /// Assigned a prefab in the inspector and replaced by its own instance in Start, so the rest of
    /// the class moves the instance.
    /// </summary>
    public GameObject m_hexcellAura;
    /// <summary>
    /// Countdown for ShowHelpingPathfinding: set to 0.25 s when the hovered cell changes and to
    /// float.MaxValue after a search, so one cell is searched at most once per visit.
    /// </summary>
    public float m_timeOverSameCell;
    public bool m_showHexcellAura = true;

    //feedback
    [SerializeField]
    private GameObject m_hurtParticleFeedback;

    //visualization
    [SerializeField]
    private GameObject m_slotPrefab;

    [SerializeField]
    private bool m_useFogOfWar = true;

    /// <summary>
    /// Starts at 0, so the first Update refreshes fog at once and later refreshes come every
    /// m_updateFogOfWarTime seconds.
    /// </summary>
    private float m_currentFogOfWarTime;

    [SerializeField]
    private float m_updateFogOfWarTime = 5f;

    /// <summary>
    /// Slots are parented to the selected building but tracked here so DestroySlots can remove them
    /// whatever building owns them.
    /// </summary>
    private List<GameObject> m_slots = new List<GameObject>();
    /// <summary>
    /// Needs a LineRenderer component; ShowFactorySpawnFeedback draws the factory-to-spawn-cell
    /// line with it.
    /// </summary>
    public GameObject m_SpawnFlag;

    //skybox coloring
    [SerializeField]
    private Color m_targetSkyboxColor;

    [SerializeField]
    private Skybox m_currentSkybox;

    /// <summary>
    /// Every ownership is unselected before the list is emptied, so none keeps its selection
    /// feedback.
    /// </summary>
    public void ClearSelectedOwnerships()
    {
        foreach (Ownership ownership in m_selectedOwnerships)
        {
            ownership.UnSelect();
        }

        m_selectedOwnerships.Clear();

        // Destroy all Slot prefabs
        DestroySlots();
    }

    /// <summary>
    /// Accepts only non-null, active objects that are alive or are buildings. A finished building
    /// gets fresh cost slots and either factory spawn feedback or a hidden flag; anything else
    /// hides the flag but keeps slots already shown.
    /// </summary>
    public void AddSelectedOwnership(Ownership ownership)
    {
        if (ownership != null && ownership.gameObject != null && ownership.gameObject.activeSelf == true)
        {
            if (ownership.IsAlive() == true || ownership as Building != null)
            {
                Building building = ownership as Building;
                if (building != null && building.InConstruction == false)
                {
                    ShowBuildingCostFeedback(building);

                    Factory factory = building.GetComponent<Factory>();
                    if (factory != null)
                    {
                        ShowFactorySpawnFeedback(factory);
                    }
                    else
                    {
                        m_SpawnFlag.SetActive(false);
                    }
                }
                else
                {
                    m_SpawnFlag.SetActive(false);
                }

                // Select runs even when the ownership was already in the list.
                if (m_selectedOwnerships.Contains(ownership) == false)
                    m_selectedOwnerships.Add(ownership);
                ownership.Select();
            }
        }
    }

    /// <summary>
    /// UnSelect runs whether or not the ownership was selected; all slots, not only this
    /// ownership's, are destroyed only when it was actually in the list.
    /// </summary>
    public void RemoveSelectedOwnership(Ownership ownership)
    {
        ownership.UnSelect();

        // Destroy all Slot Prefabs, only when the ownership was selected
        if (m_selectedOwnerships.Remove(ownership))
            DestroySlots();
    }

    public List<Ownership> GetSelectedOwnerships()
    {
        return m_selectedOwnerships;
    }

    /// <summary>
    /// After the base handling, the dead ownership leaves the selection and the skybox jumps to
    /// full red, which Update then fades back.
    /// </summary>
    public override void OnOwnershipDied(Ownership owner)
    {
        base.OnOwnershipDied(owner);

        RemoveSelectedOwnership(owner);

        m_currentSkybox.material.SetColor("_Tint", new Color(1f, 0f, 0f, 1f));
    }

    /// <summary>
    /// A half-intensity red is used here, so attacks flash weaker than deaths.
    /// </summary>
    public override void OnOwnershipAttacked(Ownership owner)
    {
        base.OnOwnershipAttacked(owner);

        ShowHurt(owner);

        m_currentSkybox.material.SetColor("_Tint", new Color(0.5f, 0f, 0f, 1f));
    }

    public virtual void PlayerGainedResources(PlayerBase p)
    {
        
    }

    /// <summary>
    /// Handler for the world's OnHexcellDestroyed, subscribed in Start; deselects the building that
    /// stood on the removed cell, if any.
    /// </summary>
    void WorldTerrain_HexcellRemoved(HexCell hexcell)
    {
        Building createdBuilding = hexcell.GetCreatedBuilding();
        if (createdBuilding != null)
            RemoveSelectedOwnership(createdBuilding);
    }

    void Start()
    {
        // Subscribing first means cell removals are handled from this frame on; the aura instance
        // must exist before Update touches its renderer.
        GameLogic.m_instance.m_world.OnHexcellDestroyed += WorldTerrain_HexcellRemoved;
        PlayerGainedResources(this);

        m_hexcellAura = Instantiate(m_hexcellAura) as GameObject;

        ChangeState(PlayerControllerState.Idle);

        // Starting at the target color means no fade plays when the game begins.
        m_currentSkybox.material.SetColor("_Tint", m_targetSkyboxColor);
    }

    // Update is called once per frame
    public override void Update()
    {
        // Lerp with factor deltaTime closes about that fraction of the gap each frame; at 60 fps
        // roughly 1.7 percent per frame, so a red flash fades over a few seconds.
        Color currentSkyboxColor = m_currentSkybox.material.GetColor("_Tint");
        currentSkyboxColor = Color.Lerp(currentSkyboxColor, m_targetSkyboxColor, 1f * Time.deltaTime);
        m_currentSkybox.material.SetColor("_Tint", currentSkyboxColor);

        if (m_useFogOfWar == true)
        {
            // Countdown timer: when it reaches zero it is reloaded and the visible cells are
            // recomputed.
            m_currentFogOfWarTime -= Time.deltaTime;
            if (m_currentFogOfWarTime <= 0)
            {
                m_currentFogOfWarTime = m_updateFogOfWarTime;
                UpdateFogOfWar();
            }
        }

        switch (m_state)
        {
            case PlayerControllerState.Idle:
                base.Update();

                // Selection runs before hover tracking, and both only in the Idle state.
                UpdateSelectionPlane();

                UpdateGetFocusedHexcell();

                break;
        }

        // Uses the hovered cell found earlier in this same frame; nothing happens when the pointer
        // is over no cell.
        if (GameLogic.m_instance.m_inputController.IsInputTriggered(InputButton.MoveAction) == true)
        {
            if (m_overHexcell)
            {
                for (int i = 0; i < m_selectedOwnerships.Count; i++)
                {
                    Ownership ownership = m_selectedOwnerships[i];

                    ownership.OnAction(m_overHexcell);
                }

                // Only the first selected ownership decides the feedback; a building that is not a
                // Factory casts to null, and ShowFactorySpawnFeedback then hides the flag.
                if (m_selectedOwnerships.Count > 0 && m_selectedOwnerships[0] as Building != null)
                {
                    DestroySlots();
                    ShowFactorySpawnFeedback(m_selectedOwnerships[0] as Factory);
                }
                else
                {
                    m_SpawnFlag.SetActive(false);
                }
            }

        }
        
        // R reloads "UnitsTestScene".
        if (Input.GetKeyUp(KeyCode.R))
        {
            Application.LoadLevel("UnitsTestScene");
        }
        
        // M gives 1 resource to each Core the player owns; other ownerships are skipped.
        if (Input.GetKeyUp(KeyCode.M))
        {
            foreach(Ownership ownership in m_ownerships)
            {
                Core coreOwner = ownership as Core;
                if(!coreOwner)
                    continue;

                coreOwner.GainResources(1f);
            }
        }
    }

    public void ChangeState(PlayerControllerState state)
    {
        m_state = state;
    }

    /// <summary>
    /// Finds the cell under the point and picks the player's own building there and the nearest
    /// alive, active own unit within a horizontal squared distance of 0.05. For example, a unit 0.2
    /// away gives 0.04 and qualifies, one 0.25 away gives 0.0625 and does not. Holding D also
    /// destroys the cell.
    /// </summary>
    private void OnClickSelection(Vector3 point)
    {
        //hexcell
        HexCell hexcell = GameLogic.m_instance.m_world.GetHexCell(point);

        if (hexcell == null)
            return;

        if (Input.GetKey(KeyCode.D))
        {
            hexcell.Destroy(1f);
        }

        Building building = hexcell ? hexcell.GetCreatedBuilding() : null;
        // Buildings of other players cannot be selected, so they are treated as absent.
        if (building != null && building.GetPlayer() != this)
        {
            building = null;
        }

        Unit unitOwnership = null;

        foreach (Ownership ownership in m_ownerships)
        {
            Unit unit = (ownership as Unit);
            if (unit == null || unit.IsAlive() == false || unit.gameObject.activeSelf == false)
                continue;

            Vector3 diff = ownership.transform.position - point;
            diff.y = 0;
            float distance = diff.sqrMagnitude;
            if (distance < 0.05f)
            {
                if (unitOwnership)
                {
                    // Ties between candidates compare full 3D distance, height included, unlike
                    // the horizontal range test.
                    if ((ownership.transform.position - point).sqrMagnitude >= (unitOwnership.transform.position - point).sqrMagnitude)
                        continue;
                }

                unitOwnership = unit;
            }
        }

        // A unit always wins over a building; when neither is found, null reaches
        // AddSelectedOwnership, which ignores it.
        if (building && unitOwnership == null)
        {
            AddSelectedOwnership(building);
        }
        else if (unitOwnership && building == null)
        {
            AddSelectedOwnership(unitOwnership);
        }
        else // Click on top of each other, use unit as priority
        {
            AddSelectedOwnership(unitOwnership);
        }
    }

    /// <summary>
    /// Without Shift the old selection is replaced, with Shift it is extended. Corners are sorted
    /// into min and max on x and z. A rectangle whose squared diagonal is under 0.25 counts as a
    /// click at its center: corners (0,0) and (0.3,0.3) give 0.18, so a click. Box selection takes
    /// only units; buildings need a click.
    /// </summary>
    private void OnPlaneSelection(Vector3 extremeA, Vector3 extremeB)
    {
        if (Input.GetKey(KeyCode.LeftShift) == false && Input.GetKey(KeyCode.RightShift) == false)
        {
            ClearSelectedOwnerships();
        }

        Vector3 min = new Vector3(Mathf.Min(extremeA.x, extremeB.x), 0, Mathf.Min(extremeA.z, extremeB.z));
        Vector3 max = new Vector3(Mathf.Max(extremeA.x, extremeB.x), 0, Mathf.Max(extremeA.z, extremeB.z));
        if ((min - max).sqrMagnitude < 0.25f)
        {
            OnClickSelection((min + max) * 0.5f);
            return;
        }

        foreach (Ownership ownership in m_ownerships)
        {
            Unit unitOwnership = (ownership as Unit);
            if (unitOwnership == null)
                continue;

            Vector3 ownershipPosition = ownership.transform.position;

            if (ownershipPosition.x < min.x || ownershipPosition.x > max.x)
                continue;

            if (ownershipPosition.z < min.z || ownershipPosition.z > max.z)
                continue;

            AddSelectedOwnership(ownership);
        }
    }

    void UpdateSelectionPlane()
    {
        // While select is held, the press frame stores the first corner and every frame moves the
        // second; the quad sits midway with x scale equal to the x span and y scale equal to the z
        // span.
        if (InputController.m_instance.IsInputDown(InputButton.SelectAction))
        {
            Ray ray = InputController.m_instance.GetRayToWorld();
            float distance = 0;

            // A miss returns early and leaves the quad as it was last frame.
            if (m_selectionPlane.Raycast(ray, out distance) == false)
                return;

            Vector3 point = ray.GetPoint(distance);

            if (InputController.m_instance.IsInputTriggered(InputButton.SelectAction))
            {
                m_planeFirstPoint = point;
            }

            m_planeSecondPoint = point;

            Vector3 localPosition = (m_planeSecondPoint + m_planeFirstPoint) * 0.5f;

            m_selectionQuad.transform.localPosition = localPosition;

            Vector3 spriteScale = new Vector3(1, 1, 1);

            spriteScale.x = Mathf.Abs(m_planeSecondPoint.x - m_planeFirstPoint.x);
            spriteScale.y = Mathf.Abs(m_planeSecondPoint.z - m_planeFirstPoint.z);

            m_selectionQuad.transform.localScale = spriteScale;

            m_selectionQuad.renderer.enabled = true;
        }
        else
        {
            // The release frame runs the selection with the corners from the last frame the button
            // was held.
            if (InputController.m_instance.IsInputReleased(InputButton.SelectAction))
            {
                OnPlaneSelection(m_planeFirstPoint, m_planeSecondPoint);
            }

            if (m_selectionQuad)
                m_selectionQuad.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Tracks the hovered cell and animates its aura. If the ray misses, m_overHexcell keeps its
    /// old value and counts as unchanged.
    /// </summary>
    void UpdateGetFocusedHexcell()
    {
        m_previousOverHexcell = m_overHexcell;

        float distance = 0;
        if (m_selectionPlane.Raycast(InputController.m_instance.GetRayToWorld(), out distance) == false)
            return;

        Vector3 point = InputController.m_instance.GetRayToWorld().GetPoint(distance);

        m_overHexagonCoordinate = GameLogic.m_instance.m_world.Vector3ToIntVector(point);

        m_overHexcell = GameLogic.m_instance.m_world.GetHexCell(m_overHexagonCoordinate);

        if (m_overHexcell == m_previousOverHexcell && m_overHexcell)
        {
            m_hexcellAura.renderer.enabled = m_showHexcellAura && m_overHexcell;
            if (m_overHexcell)
            {
                Vector3 pos = m_overHexcell.transform.position;
                m_hexcellAura.transform.localPosition = pos;
            }

            // Hexcell Effect
            Vector3 hexcellScale = m_hexcellAura.transform.localScale;
            // Grows 18 units per second up to about 3, so from 0 it takes about 0.17 s; the last
            // step may overshoot slightly.
            if (hexcellScale.y < 3)
            {
                hexcellScale.y += Time.deltaTime * 18;
                m_hexcellAura.transform.localScale = hexcellScale;
            }
        }
        else
        {
            // Any change of cell, or no cell, flattens the aura, so it regrows on each new cell;
            // the renderer and position update only from the next frame on the same cell.
            Vector3 lerpScale = m_hexcellAura.transform.localScale;
            lerpScale.y = 0;
            m_hexcellAura.transform.localScale = lerpScale;
        }

    }

    /// <summary>
    /// Each ownership gets its own selection feedback child, placed at its origin after being
    /// parented, and starts unselected.
    /// </summary>
    public override void GainOwnership(Ownership thing)
    {
        // A duplicate is logged and rejected before the base class sees it, so it never gets a
        // second feedback object.
        if (m_ownerships.Contains(thing) == true)
        {
            Debug.LogError("Trying to get the same ownership twice: [" + thing.gameObject.name + "]");
            return;
        }

        base.GainOwnership(thing);

        thing.m_feedbackSelection = Instantiate(m_feedbackSelection) as GameObject;
        thing.m_feedbackSelection.transform.parent = thing.transform;
        thing.m_feedbackSelection.transform.localPosition = new Vector3(0, 0, 0);
        thing.UnSelect();
    }

    public override void RemoveAllOwnerships()
    {
        base.RemoveAllOwnerships();

        // Only the list is emptied here; UnSelect and DestroySlots are not called.
        m_selectedOwnerships.Clear();
    }

    /// <summary>
    /// Relies on m_previousOverHexcell being refreshed each frame. Once the pointer has rested 0.25
    /// s on a cell, it runs an A* search from each distinct terrain node under the selected units
    /// to the hovered cell and collects the successful paths.
    /// </summary>
    public void ShowHelpingPathfinding()
    {
        if (!m_overHexcell)
            return;

        if (m_previousOverHexcell != m_overHexcell)
        {
            m_timeOverSameCell = 0.25f;
        }

        if (m_timeOverSameCell > 0)
        {
            m_timeOverSameCell -= Time.deltaTime;
            return;
        }

        m_timeOverSameCell = float.MaxValue;

        List<int> selectedOwnershipTerrainNodes = new List<int>();

        foreach (Ownership ownership in m_selectedOwnerships)
        {
            Unit unit = ownership as Unit;
            if (unit == null)
                continue;

            HexCell hexcell = unit.GetHexcell();

            selectedOwnershipTerrainNodes.Add(hexcell.TerrainNode);
        }

        // Units sharing a terrain node are searched once.
        selectedOwnershipTerrainNodes = selectedOwnershipTerrainNodes.Distinct().ToList<int>();

        List<List<HexCell>> pathfindingResults = new List<List<HexCell>>();

        foreach (int terrainNode in selectedOwnershipTerrainNodes)
        {
            List<StaticTerrain<HexCell>.ListElement> explored = new List<StaticTerrain<HexCell>.ListElement>();
            List<StaticTerrain<HexCell>.ListElement> pendent = new List<StaticTerrain<HexCell>.ListElement>();
            StaticTerrain<HexCell>.AStar_Result result = GameLogic.m_instance.m_world.m_staticTerrain.ComputeOptimalPath(terrainNode, m_overHexcell.TerrainNode, true, 0, GameLogic.m_instance.m_world.DistanceHeuristic, 1f, ref explored, ref pendent);

            if (result == StaticTerrain<HexCell>.AStar_Result.AStar_Result_Succeeded)
            {
                pathfindingResults.Add(GameLogic.m_instance.m_world.m_staticTerrain.RetrieveValidPath(explored));
            }
        }
    }

    /// <summary>
    /// Parented to the hurt object so the particles follow it, and placed at its position.
    /// </summary>
    public void ShowHurt(Ownership hurtedObject)
    {
        GameObject hurtFeedbackClone = Instantiate(m_hurtParticleFeedback) as GameObject;
        hurtFeedbackClone.transform.parent = hurtedObject.gameObject.transform;
        hurtFeedbackClone.transform.position = hurtedObject.transform.position;

    }

    /// <summary>
    /// Destroys all slots shown for the selected building.
    /// </summary>
    void DestroySlots()
    {
        foreach (GameObject slot in m_slots)
        {
            Destroy(slot);
        }
        m_slots.Clear();
    }

    /// <summary>
    /// Draws a line from the factory's parent cell to its spawn cell and lifts the flag 0.1 above
    /// the spawn cell. The flag is hidden when there is no factory or spawn cell, or when the spawn
    /// cell sits at the factory's own position.
    /// </summary>
    private void ShowFactorySpawnFeedback(Factory factory)
    {
        if (factory != null && factory.m_SpawningHexCell)
        {
            m_SpawnFlag.SetActive(true);
            m_SpawnFlag.GetComponent<LineRenderer>().SetVertexCount(2);
            m_SpawnFlag.GetComponent<LineRenderer>().SetPosition(0, factory.GetParentHexcell().transform.position);
            m_SpawnFlag.GetComponent<LineRenderer>().SetPosition(1, factory.m_SpawningHexCell.transform.position);
            if (factory.m_SpawningHexCell.transform.position != factory.transform.position)
            {
                m_SpawnFlag.transform.position = factory.m_SpawningHexCell.transform.position + new Vector3(0, 0.1f, 0);
            }
            else
            {
                m_SpawnFlag.SetActive(false);
            }
           
        }
        else
        {
            m_SpawnFlag.SetActive(false);
        }
    }

    /// <summary>
    /// Draws one slot per unit of Cost (rounded) on a ring of radius 0.5 around the building,
    /// starting at 60 degrees and evenly spaced, at half the parent cell's height scale. For
    /// example, Cost 3 gives a 120 degree step and slots at 60, 180 and 300 degrees. Nothing is
    /// drawn at the top level, and a Cost rounding to 0 draws nothing.
    /// </summary>
    private void ShowBuildingCostFeedback(Building building)
    {
        // Destroy slots
        DestroySlots();

        // Shouldn't show new slots if level is max
        if (building.GetLevel() == building.GetMaxLevel() - 1)
            return;

        int numberOfSlots = Mathf.RoundToInt(building.Cost);
        float degress = 360f / numberOfSlots;

        float radius = 0.5f;
        float slotDegree = 60;

        for (int i = 0; i < numberOfSlots; ++i)
        {
            // Create Slot
            GameObject slot = Instantiate(m_slotPrefab) as GameObject;
            slot.transform.parent = building.transform;
            slot.name = "Slot(" + i + ")_" + this.name;
            Vector3 pos = new Vector3(Mathf.Sin(slotDegree * Mathf.Deg2Rad) * radius, 
                building.GetParentHexcell().transform.localScale.y * 0.5f, 
                Mathf.Cos(slotDegree * Mathf.Deg2Rad) * radius);
            slot.transform.localPosition = pos;
            m_slots.Add(slot);

            slotDegree += degress;
        }
    }

    public void UpdateFogOfWar()
    {
        List<IntVector2> hexcoordinates = new List<IntVector2>();

        foreach (Ownership ownership in m_ownerships)
        {
            // Non-Core buildings give no vision; units and Cores do.
            if (ownership as Building != null && ownership as Core == null)
                continue;

            List<IntVector2> coords = GameLogic.m_instance.m_world.GetCircularCoordinates(ownership.GetHexCoordinate(), ownership.VisionRange);
            hexcoordinates.AddRange(coords);
        }
        
        // Overlapping vision circles repeat cells, so duplicates are dropped before the world
        // coroutine applies visibility.
        hexcoordinates = hexcoordinates.Distinct().ToList<IntVector2>();

        StartCoroutine(GameLogic.m_instance.m_world.SetFogOfWarVisibleHexcells(hexcoordinates));
    }
}
