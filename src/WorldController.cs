/*
 * Builds a hexagonal grid world as clusters of radius m_hexGroupSize around computed centres,
 * links neighbouring cells in a StaticTerrain graph, assigns cell types and sound-frequency
 * indices, and then destroys cells one at a time on a timer. Initialize builds the centre offsets
 * and the centre list, then calls Reset, which tears down any existing cells and rebuilds
 * everything in a fixed order. Three structures must stay in step: m_hexagonMap keyed by axial
 * coordinate, the terrain graph whose node index each cell stores in TerrainNode, and the
 * per-frame list m_toUpdateHexcells. DestroyHexcell updates all three. Before a cell is removed,
 * CheckForIsland searches a temporary graph whose edges leave only from walls, looking for cells
 * the removal cuts off, and destroys those as well.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Nothing in this class calls Initialize; the grid and queues stay empty until it runs, and it
/// must run after m_hexGroupSize and m_hexGroupRingNumber hold their final values because the
/// offsets are built from them.
/// </summary>
public class WorldController : MonoBehaviour
{
    #region world_data
    /// <summary>
    /// Delegate to create callback functions when a Hexcell is destroyed
    /// </summary>
    /// <param name="hexCell"></param>
    public delegate void HexCellDelegate(HexCell hexCell);
    /// <summary>
    /// Raised at the start of DestroyHexcell, while the cell is still in the map and the terrain
    /// graph, so handlers can still look it up.
    /// </summary>
    public event HexCellDelegate OnHexcellDestroyed;

    /// <summary>
    /// Scales world spacing: neighbouring cell centres are sqrt(3)/2 times this apart, about 0.866
    /// for a size of 1.
    /// </summary>
    public float m_hexcellSize = 1;
    /// <summary>
    /// Radius, in hex steps, of each cluster; it also sets the centre offsets, the wall test in
    /// PopulateWorld and the frequency scale.
    /// </summary>
    public int m_hexGroupSize = 3;
    /// <summary>
    /// Recursion depth for CalculateCenters: 1 yields the origin cluster and its six neighbours.
    /// </summary>
    public int m_hexGroupRingNumber = 1;

    public List<IntVector2> m_centerOffsets = new List<IntVector2>();
    public List<IntVector2> m_centerList = new List<IntVector2>();

    public float m_secondsPerHexagonDestruction;
    /// <summary>
    /// Countdown in seconds to the next queued destruction; after each destruction it restarts at
    /// the full interval and is not carried over.
    /// </summary>
    private float m_timeToDestroyNextHexagon;

    [SerializeField]
    private bool m_worldDestructionEnabled = true;

    /// <summary>
    /// Maps grid coordinate to live cell and decides which cells exist; destroyed cells leave this
    /// map before their GameObject is destroyed.
    /// </summary>
    private Dictionary<IntVector2, HexCell> m_hexagonMap = new Dictionary<IntVector2, HexCell>();

    /// <summary>
    /// Cells updated every frame; rebuilt from m_hexagonMap whenever a cell is destroyed.
    /// </summary>
    [SerializeField]
    private List<HexCell> m_toUpdateHexcells;
    /// <summary>
    /// Coordinates still to be destroyed, consumed from the end of the list, one per interval.
    /// </summary>
    public List<IntVector2> m_toDestroyHexagons = new List<IntVector2>();
    /// <summary>
    /// Navigation graph; each cell stores its node index in TerrainNode, and DestroyHexcell
    /// renumbers those indices after every removal.
    /// </summary>
    public StaticTerrain<HexCell> m_staticTerrain = new StaticTerrain<HexCell>();

    public Dictionary<IntVector2, HexCell> HexCells
    {
        get { return m_hexagonMap; }
    }

    [SerializeField]
    private List<BuildingConfiguration> m_buildingConfigurations = new List<BuildingConfiguration>();

    public GameObject m_baseHexagon;

    [SerializeField]
    private bool m_soundVibration;

    /// <summary>
    /// Returns the configuration of a specific building type
    /// </summary>
    /// <param name="hexcellType"></param>
    /// <returns></returns>
    public BuildingConfiguration GetBuildingConfiguration(HexcellType hexcellType)
    {
        // Linear scan that returns the first configuration whose type matches, or null when none
        // does.
        for (int i = 0; i < m_buildingConfigurations.Count; i++)
        {
            BuildingConfiguration buildingConfiguration = m_buildingConfigurations[i];
            if (buildingConfiguration.m_type == hexcellType)
            {
                return buildingConfiguration;
            }
        }
        return null;
    }
    #endregion

    #region parsing_methods

    public Vector3 IntVectorToVector3(int x, int y)
    {
        // Axial coordinates to local position: x = d·(x + y/2), z = d·y·sqrt(3)/2 with d =
        // sqrt(3)/2·size. With size 1, (1,0) maps to (0.866, 0) and (0,1) to (0.433, 0.75), both
        // 0.866 from the origin, so all six neighbours are equally spaced.
        float distanceBetweenHexagons = Mathf.Sqrt(3) / 2 * m_hexcellSize;
        Vector3 outputVector = new Vector3();
        outputVector.x = distanceBetweenHexagons * y * 0.5f + distanceBetweenHexagons * x;
        outputVector.z = distanceBetweenHexagons * y * 0.8660254f;
        return outputVector;
    }
    public Vector3 IntVectorToVector3(IntVector2 intVector)
    {
        return IntVectorToVector3(intVector.x, intVector.y);
    }

    public IntVector2 Vector3ToIntVector(float x, float z)
    {
        // Inverts IntVectorToVector3 and rounds each axis: (0.433, 0.75) gives y = 0.75/0.75 = 1
        // and x = (0.433 − 0.433)/0.866 = 0, so (0,1).
        float distanceBetweenHexagons = Mathf.Sqrt(3) / 2 * m_hexcellSize;
        float y = (z) / (distanceBetweenHexagons * 0.8660254f);
        float newX = (x - distanceBetweenHexagons * y * 0.5f) / distanceBetweenHexagons;
        return new IntVector2((int)Mathf.Round(newX), (int)Mathf.Round(y));
    }

    public IntVector2 Vector3ToIntVector(Vector3 position)
    {
        return Vector3ToIntVector(position.x, position.z);
    }
    #endregion

    #region world_creation

    /// <summary>
    /// Returns the hexagons coordinates of a circular space with a certain radius
    /// </summary>
    /// <param name="source"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    public List<IntVector2> GetCircularCoordinates(IntVector2 source, int radius)
    {
        List<IntVector2> output = new List<IntVector2>();
        // Builds a hexagon of radius r row by row: row y = −r covers x 0..r, each negative row
        // extends one step further left, and each row from y = 0 on shrinks one step on the right.
        // Radius 1 gives rows of 2, 3 and 2 cells, 7 in all; radius r gives 3r(r+1)+1, so 37 for
        // radius 3. Rows come out in ascending y, cells in ascending x.
        int reflectedY = 0;
        int complementaryY = radius;
        for (int y = -radius; y <= radius; y++)
        {
            for (int x = reflectedY; x <= complementaryY; x++)
            {
                IntVector2 newIntVector = new IntVector2();
                newIntVector.x = x + source.x;
                newIntVector.y = y + source.y;
                output.Add(newIntVector);
            }
            if (y >= 0)
                complementaryY--;
            else
                reflectedY--;
        }
        return output;
    }

    /// <summary>
    /// Returns the hexcells in a circular space around a center
    /// </summary>
    /// <returns></returns>
    public List<HexCell> GetHexCells(IntVector2 center, int radius)
    {
        List<HexCell> output = new List<HexCell>();
        List<IntVector2> vectorList = GetCircularCoordinates(center, radius);

        foreach (var vector in vectorList)
        {
            HexCell hexCell = GetHexCell(vector);
            // Unity's bool test drops coordinates with no live cell, so near destroyed areas the
            // result is shorter than the coordinate list.
            if (hexCell)
            {
                output.Add(hexCell);
            }
        }
        return output;
    }

    /// <summary>
    /// Returns a random hexcell from a radius from a center and of a certain type
    /// </summary>
    /// <param name="center"></param>
    /// <param name="radius"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public HexCell GetRandomHexcellOfType(IntVector2 center, int radius, HexcellType type)
    {
        // Returns null when no cell of that type lies in range; otherwise each match is equally
        // likely, as Random.Range with ints excludes its upper bound.
        List<HexCell> hexcells = GetHexCells(center, radius);
        List<HexCell> auxList = new List<HexCell>();
        foreach (var hexcell in hexcells)
        {
            if (hexcell.GetCellType() == type)
            {
                auxList.Add(hexcell);
            }
        }
        if (auxList.Count == 0)
        {
            return null;
        }

        return auxList[Random.Range(0, auxList.Count)];
    }

    /// <summary>
    /// Creates a new Hexagon GameObject and returns its reference.
    /// </summary>
    /// <returns></returns>
    private HexCell CreateHexagon()
    {
        // The clone is parented to this object, so the localPosition set later is relative to the
        // world controller.
        GameObject newHexagonGameObject = Instantiate(m_baseHexagon) as GameObject;
        newHexagonGameObject.transform.parent = transform;
        return newHexagonGameObject.GetComponent<HexCell>();
    }

    /// <summary>
    /// Decides on a throwaway graph whether removing this cell leaves its neighbours unable to
    /// reach one another, and if so calls Destroy on the smaller separated group and flags its
    /// cells with m_partOfAnIsland.
    /// </summary>
    private void CheckForIsland(IntVector2 toRemoveCoordinate)
    {
        // Cells already flagged by an earlier island check skip the search.
        if (GetHexCell(toRemoveCoordinate).m_partOfAnIsland)
            return;

        // Copying the main node list in order keeps node indices equal to each cell's TerrainNode;
        // edges for this graph are added by the loop below.
        StaticTerrain<HexCell> auxStaticTerrain = new StaticTerrain<HexCell>();
        auxStaticTerrain.nodes_ = m_staticTerrain.nodes_.ToList();

        #region Calculate edges between wall nodes
        foreach (StaticTerrain<HexCell>.Node item in m_staticTerrain.nodes_)
        {
            // Only cells holding a Wall building above level 0 get edges, to each of their six
            // existing neighbours, so a search can only leave a node that is such a wall.
            if (item.data_.GetCreatedBuilding() as Wall && item.data_.GetCreatedBuilding().GetLevel() > 0)
            {
                IntVector2 pos = item.data_.Coordinate;
                int terrPos = item.data_.TerrainNode;

                IntVector2 temp = new IntVector2();

                temp.x = pos.x + 1;
                temp.y = pos.y;
                HexCell tempHexcell;
                if (m_hexagonMap.TryGetValue(temp, out tempHexcell))
                {
                    float dist = DistanceHeuristic(tempHexcell, item.data_);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell.TerrainNode, dist);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell.TerrainNode, dist);
                }

                temp.x = pos.x - 1;
                temp.y = pos.y;
                HexCell tempHexcell2;
                if (m_hexagonMap.TryGetValue(temp, out tempHexcell2))
                {
                    float dist = DistanceHeuristic(tempHexcell2, item.data_);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell2.TerrainNode, dist);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell2.TerrainNode, dist);
                }

                temp.x = pos.x + 1;
                temp.y = pos.y - 1;
                HexCell tempHexcell3;
                if (m_hexagonMap.TryGetValue(temp, out tempHexcell3))
                {
                    float dist = DistanceHeuristic(tempHexcell3, item.data_);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell3.TerrainNode, dist);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell3.TerrainNode, dist);
                }

                temp.x = pos.x;
                temp.y = pos.y - 1;
                HexCell tempHexcell4;
                if (m_hexagonMap.TryGetValue(temp, out tempHexcell4))
                {
                    float dist = DistanceHeuristic(tempHexcell4, item.data_);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell4.TerrainNode, dist);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell4.TerrainNode, dist);
                }
               
                temp.x = pos.x;
                temp.y = pos.y + 1;
                HexCell tempHexcell5;
                if (m_hexagonMap.TryGetValue(temp, out tempHexcell5))
                {
                    float dist = DistanceHeuristic(tempHexcell5, item.data_);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell5.TerrainNode, dist);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell5.TerrainNode, dist);
                }

                temp.x = pos.x - 1;
                temp.y = pos.y + 1;
                HexCell tempHexcell6;
                if (m_hexagonMap.TryGetValue(temp, out tempHexcell6))
                {
                    float dist = DistanceHeuristic(tempHexcell6, item.data_);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell6.TerrainNode, dist);
                    auxStaticTerrain.AddEdge(terrPos, tempHexcell6.TerrainNode, dist);
                }
            }
        }
        #endregion

        #region Remove static building (core) 
        // Cutting the removed cell's edges in both directions makes every search below treat it as
        // already gone.
        auxStaticTerrain.RemoveIncomingEdges(GetHexCell(toRemoveCoordinate).TerrainNode);
        auxStaticTerrain.RemoveOutcomingEdges(GetHexCell(toRemoveCoordinate).TerrainNode);
        #endregion

        #region AStar search  
        List<StaticTerrain<HexCell>.ListElement> auxClosedList = new List<StaticTerrain<HexCell>.ListElement>();
        List<StaticTerrain<HexCell>.ListElement> auxOpenList = new List<StaticTerrain<HexCell>.ListElement>();

        List<HexCell> possiblePath = new List<HexCell>();

        // The six neighbours are listed in order around the cell, so entries i and i+1 are
        // adjacent and the last wraps to the first; missing neighbours come back null.
        possiblePath.Add(GetHexCell(new IntVector2(toRemoveCoordinate.x + 1, toRemoveCoordinate.y)));
        possiblePath.Add(GetHexCell(new IntVector2(toRemoveCoordinate.x + 1, toRemoveCoordinate.y - 1)));
        possiblePath.Add(GetHexCell(new IntVector2(toRemoveCoordinate.x, toRemoveCoordinate.y - 1)));
        possiblePath.Add(GetHexCell(new IntVector2(toRemoveCoordinate.x - 1, toRemoveCoordinate.y)));
        possiblePath.Add(GetHexCell(new IntVector2(toRemoveCoordinate.x - 1, toRemoveCoordinate.y + 1)));
        possiblePath.Add(GetHexCell(new IntVector2(toRemoveCoordinate.x, toRemoveCoordinate.y + 1)));

        bool changed = false;

        // Collapses the ring: null entries are dropped, and an entry is dropped when a search with
        // argument 6 reaches the next entry, leaving one representative per linked run. The sweep
        // repeats until a full pass removes no linked entry.
        do
        {
            changed = false;
            for (int i = 0; i < possiblePath.Count; i++)
            {
                HexCell hex = possiblePath[i];
                HexCell hex2 = possiblePath[(i + 1) % possiblePath.Count];

                if (!hex)
                {
                    possiblePath.RemoveAt(i);
                    i--;
                    continue;
                }
                if (!hex2)
                {
                    continue;
                }
                if (hex == hex2)
                    continue;

                StaticTerrain<HexCell>.AStar_Result result =
                    auxStaticTerrain.ComputeOptimalPath(hex.TerrainNode, hex2.TerrainNode, true, 6,
                    GameLogic.m_instance.m_world.DistanceHeuristic, 1, ref auxClosedList, ref auxOpenList);
                if (result == StaticTerrain<HexCell>.AStar_Result.AStar_Result_Succeeded)
                {
                    changed = true;
                    possiblePath.RemoveAt(i);
                    i--;
                }
            }
        } while (changed);

        int pathCount = 0;

        for (int i = 0; i < possiblePath.Count; i++)
        {
            if (possiblePath[i])
                pathCount++;
        }

        // With one or no representative left, nothing was found apart; with five or more, the
        // method also returns without marking any cell.
        if (pathCount <= 1 || pathCount >= 5)
            return;

        bool found = false;
        HexCell out_hex = null, out_hex2 = null;

        // Finds the first pair of representatives that a search with argument 20 cannot join; j
        // starts at i, but equal entries are skipped.
        for (int i = 0; i < possiblePath.Count; i++)
        {
            HexCell hex = possiblePath[i];

            if (!hex)
                continue;

            for (int j = i; j < possiblePath.Count; j++)
            {
                HexCell hex2 = possiblePath[j];

                if (!hex2 || hex == hex2 )
                    continue;

                StaticTerrain<HexCell>.AStar_Result result =
                    auxStaticTerrain.ComputeOptimalPath(hex.TerrainNode, hex2.TerrainNode, true, 20,
                    GameLogic.m_instance.m_world.DistanceHeuristic, 1, ref auxClosedList, ref auxOpenList);
                if (result != StaticTerrain<HexCell>.AStar_Result.AStar_Result_Succeeded)
                {
                    found = true;
                    out_hex = hex;
                    out_hex2 = hex2;
                    break;
                }
            }
            if (found)
                break;
        }

        if (found)
        {
            List<StaticTerrain<HexCell>.ListElement> auxOpenList2 = new List<StaticTerrain<HexCell>.ListElement>();

            // A further search runs from the second cell of the pair back to the first, with
            // auxOpenList2 in the closed-list slot, so each cell of the pair leaves its own closed
            // list.
            StaticTerrain<HexCell>.AStar_Result result =
                    auxStaticTerrain.ComputeOptimalPath(out_hex2.TerrainNode, out_hex.TerrainNode, true, 0,
                    GameLogic.m_instance.m_world.DistanceHeuristic, 1, ref auxOpenList2, ref auxOpenList);


            List<StaticTerrain<HexCell>.ListElement> islandList;

            // The shorter closed list is taken as the cut-off group; on equal counts
            // auxClosedList, left by the failed search that started at out_hex, is used.
            if (auxClosedList.Count > auxOpenList2.Count)
                islandList = auxOpenList2;
            else
                islandList = auxClosedList;

            // Each entry's target node gets Destroy with a random argument between 1 and 2 and is
            // flagged, so later CheckForIsland calls on those cells return at once.
            foreach (StaticTerrain<HexCell>.ListElement element in islandList)
            {
                auxStaticTerrain.GetNode(element.toIndex_).Destroy(Random.value +1);
                auxStaticTerrain.GetNode(element.toIndex_).m_partOfAnIsland = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Types each cluster once its cells exist: the centre becomes Core, cells passing the wall
    /// test become Wall, the rest get random non-wall types with at most one rolled BuilderFactory,
    /// and a BuilderFactory is forced in if none was rolled.
    /// </summary>
    private void PopulateWorld()
    {
        for (int i = 0; i < m_centerList.Count; i++)
        {
            IntVector2 center = m_centerList[i];
            List<IntVector2> vec2List = GetCircularCoordinates(center, m_hexGroupSize);

            // Lower bound of the random type roll, so type index 0 is never drawn.
            int choiceNumber = 1;
            bool builderFactoryMade = false;

            HexCell centerHex = GetHexCell(center);
            centerHex.SetCellType(HexcellType.Core);

            for (int j = 0; j < vec2List.Count; j++)
            {
                IntVector2 coords = vec2List[j];

                // Offsets are measured from the centre: with size 3, (3,−2) becomes a Wall because
                // |dx| is 3, while (1,1) gets a random type.
                if (coords.x == center.x && coords.y == center.y)
                {
                }
                else if (Mathf.Abs(coords.x - center.x) == m_hexGroupSize ||
                         Mathf.Abs(coords.y - center.y) == m_hexGroupSize)
                {
                    HexCell hexCell = GetHexCell(coords);
                    hexCell.SetCellType(HexcellType.Wall);
                }
                else
                {
                    HexCell hexCell = GetHexCell(coords);

                    int randomChoice = (int)HexcellType.Wall;
                    bool choiceAccepted = false;

                    while (!choiceAccepted)
                    {
                        // Random.Range with ints excludes the upper bound, so values run from
                        // choiceNumber to Count - 1. The loop rejects a Wall, and rejects a
                        // BuilderFactory once one has been placed in this cluster. The result is
                        // cast straight to HexcellType.
                        randomChoice = Random.Range(choiceNumber, m_buildingConfigurations.Count);
                        if (randomChoice == (int)HexcellType.Wall)
                            choiceAccepted = false;
                        else if (randomChoice == (int)HexcellType.BuilderFactory && builderFactoryMade == true)
                            choiceAccepted = false;
                        else
                            choiceAccepted = true;

                        if (randomChoice == (int)HexcellType.BuilderFactory)
                            builderFactoryMade = true;
                    }
                    hexCell.SetCellType((HexcellType)randomChoice);
                }
            }
            // When no BuilderFactory was rolled, a random cell that is neither centre nor wall is
            // overwritten with a BuilderFactory.
            if (!builderFactoryMade)
            {
                IntVector2 randomIntVectorPos = new IntVector2();
                bool positionFound = false;
                while (!positionFound)
                {
                    randomIntVectorPos = vec2List[Random.Range(0, vec2List.Count)];
                    if (randomIntVectorPos.x == center.x && randomIntVectorPos.y == center.y)
                    { }
                    else if (Mathf.Abs(randomIntVectorPos.x - center.x) == m_hexGroupSize ||
                        Mathf.Abs(randomIntVectorPos.y - center.y) == m_hexGroupSize)
                        continue;
                    else positionFound = true;
                }
                HexCell hexCell = GetHexCell(randomIntVectorPos);
                hexCell.SetCellType(HexcellType.BuilderFactory);
            }
        }
    }

    /// <summary>
    /// Maps each cell's distance from the world origin onto a frequency index that UpdateHexcells
    /// later passes to Vibrate.
    /// </summary>
    private void AssignHexcellFrequencies()
    {
        float totalSize = m_hexGroupSize * m_hexcellSize * 8;
        for (int i = 0; i < m_centerList.Count; i++)
        {
            IntVector2 center = m_centerList[i];
            List<IntVector2> vec2List = GetCircularCoordinates(center, m_hexGroupSize);

            for (int j = 0; j < vec2List.Count; j++)
            {
                IntVector2 coords = vec2List[j];

                HexCell currHex = GetHexCell(coords);
                // totalSize is size·cellSize·8; size 3 and cell size 1 give 24, so a cell 12 units
                // out with 10 frequencies gets floor(12/24·10) = 5. The distance is floored to
                // whole units first and uses world position, so the controller's own position
                // shifts it.
                int distance = Mathf.FloorToInt(currHex.transform.position.magnitude);
                currHex.m_assignedFrequencyIndex = Mathf.FloorToInt(distance / totalSize * GameLogic.m_instance.m_soundController.FrequencyCount);
            }
        }
    }

    private void CreateCircularWorld(IntVector2 source, int radius)
    {
        List<IntVector2> vec2List = GetCircularCoordinates(source, radius);
        for (int i = 0; i < vec2List.Count; i++)
        {
            IntVector2 item = vec2List[i];
            // Coordinates already in the map are skipped, so a repeated centre or overlapping
            // cluster never creates a second cell.
            if (!m_hexagonMap.ContainsKey(item))
            {
                HexCell hexagon = CreateHexagon();
                hexagon.transform.localPosition = IntVectorToVector3(item.x, item.y);


                hexagon.name = "hexagon_" + item.x + "_" + item.y;
                hexagon.Coordinate = item;
                // The index returned by AddNode is kept on the cell; DestroyHexcell lowers these
                // stored indices as nodes are removed.
                hexagon.TerrainNode = m_staticTerrain.AddNode(ref hexagon);

                m_hexagonMap[item] = hexagon;
            }
        }
    }

    private void CreateWorld()
    {
        // Needs m_centerList filled by CalculateCenters; an empty list creates no cells.
        foreach (IntVector2 item in m_centerList)
        {
            CreateCircularWorld(item, m_hexGroupSize);
        }
    }

    /// <summary>
    /// Adds weighted edges from every cell to each of its six existing neighbours; since each pair
    /// is visited from both ends, links go both ways. Weights come from DistanceHeuristic, 0.75 per
    /// step at cell size 1, and all cells must exist first.
    /// </summary>
    private void CreateTerrainLinks()
    {
        foreach (KeyValuePair<IntVector2, HexCell> item in m_hexagonMap)
        {
            IntVector2 pos = item.Key;
            int terrPos = item.Value.TerrainNode;

            IntVector2 temp = new IntVector2();

            // Neighbour offsets (+1,0), (−1,0), (+1,−1), (0,−1), (0,+1) and (−1,+1) are the six
            // equally distant cells in the IntVectorToVector3 layout.
            temp.x = pos.x + 1;
            temp.y = pos.y;
            HexCell tempHexcell;
            if (m_hexagonMap.TryGetValue(temp, out tempHexcell))
            {
                float dist = DistanceHeuristic(tempHexcell, item.Value);
                m_staticTerrain.AddEdge(terrPos, tempHexcell.TerrainNode, dist);
                m_staticTerrain.AddEdge(terrPos, tempHexcell.TerrainNode, dist);
            }

            temp.x = pos.x - 1;
            temp.y = pos.y;
            HexCell tempHexcell2;
            if (m_hexagonMap.TryGetValue(temp, out tempHexcell2))
            {
                float dist = DistanceHeuristic(tempHexcell2, item.Value);
                m_staticTerrain.AddEdge(terrPos, tempHexcell2.TerrainNode, dist);
                m_staticTerrain.AddEdge(terrPos, tempHexcell2.TerrainNode, dist);
            }

            temp.x = pos.x + 1;
            temp.y = pos.y - 1;
            HexCell tempHexcell3;
            if (m_hexagonMap.TryGetValue(temp, out tempHexcell3))
            {
                float dist = DistanceHeuristic(tempHexcell3, item.Value);
                m_staticTerrain.AddEdge(terrPos, tempHexcell3.TerrainNode, dist);
                m_staticTerrain.AddEdge(terrPos, tempHexcell3.TerrainNode, dist);
            }

            temp.x = pos.x;
            temp.y = pos.y - 1;
            HexCell tempHexcell4;
            if (m_hexagonMap.TryGetValue(temp, out tempHexcell4))
            {
                float dist = DistanceHeuristic(tempHexcell4, item.Value);
                m_staticTerrain.AddEdge(terrPos, tempHexcell4.TerrainNode, dist);
                m_staticTerrain.AddEdge(terrPos, tempHexcell4.TerrainNode, dist);
            }

            temp.x = pos.x;
            temp.y = pos.y + 1;
            HexCell tempHexcell5;
            if (m_hexagonMap.TryGetValue(temp, out tempHexcell5))
            {
                float dist = DistanceHeuristic(tempHexcell5, item.Value);
                m_staticTerrain.AddEdge(terrPos, tempHexcell5.TerrainNode, dist);
                m_staticTerrain.AddEdge(terrPos, tempHexcell5.TerrainNode, dist);
            }

            temp.x = pos.x - 1;
            temp.y = pos.y + 1;
            HexCell tempHexcell6;
            if (m_hexagonMap.TryGetValue(temp, out tempHexcell6))
            {
                float dist = DistanceHeuristic(tempHexcell6, item.Value);
                m_staticTerrain.AddEdge(terrPos, tempHexcell6.TerrainNode, dist);
                m_staticTerrain.AddEdge(terrPos, tempHexcell6.TerrainNode, dist);
            }
        }
    }

    /// <summary>
    /// Sort the queue of Hexagons to be Destroyed by distance to Zero (Map Center)
    /// </summary>
    private void SetUpWorldDestruction()
    {
        // Ascending squared distance from the local origin; UpdateMapDestruction takes from the
        // end, so the outermost cells go first and destruction works inward. OrderBy is stable, so
        // equal distances keep queue order.
        m_toDestroyHexagons =
            m_toDestroyHexagons.OrderBy(coordinate => IntVectorToVector3(coordinate).sqrMagnitude).ToList();
        m_toDestroyHexagons = m_toDestroyHexagons.Distinct().ToList();
    }

    public void AddHexagonToBeDestroyed(HexCell hexcell)
    {
        // A cell is queued once: queued again, it moves to the end, to be destroyed next.
        m_toDestroyHexagons.Remove(hexcell.Coordinate);
        m_toDestroyHexagons.Add(hexcell.Coordinate);
    }

    /// <summary>
    /// Only incoming edges are removed: other nodes can no longer path into this cell, while the
    /// node and its outgoing edges stay in the graph.
    /// </summary>
    public void UnableHexcellNode(HexCell hexcell)
    {
        m_staticTerrain.RemoveIncomingEdges(hexcell.GetTerrainIndex());
    }

    #endregion

    /// <summary>
    /// Applies every offset recursively depth times and records each end point once; because (0,0)
    /// is among the offsets, centres from shallower steps are included. With the seven offsets
    /// Initialize adds, depth 1 gives the origin and six neighbours, and depth d visits 7^d end
    /// points before duplicates are removed.
    /// </summary>
    private void CalculateCenters(IntVector2 center, int depth)
    {
        if (depth == 0)
        {
            // Linear duplicate check by component, a scan of the whole list per end point.
            foreach (var centerVector in m_centerList)
            {
                if (centerVector.x == center.x && centerVector.y == center.y)
                {
                    return;
                }
            }
            m_centerList.Add(center);
            return;
        }
        foreach (var centerOffset in m_centerOffsets)
        {
            CalculateCenters(new IntVector2(center.x + centerOffset.x, center.y + centerOffset.y), depth - 1);
        }
    }

    public void Initialize()
    {
        // Order matters: the timer is primed, offsets are built from m_hexGroupSize, centres are
        // computed from them, and only then does Reset build the world.
        m_timeToDestroyNextHexagon = m_secondsPerHexagonDestruction;
        m_centerOffsets.Add(new IntVector2(0,0));
        // Each non-zero offset is 2·size+1 hex steps from the origin, taking hex distance as the
        // largest of |x|, |y| and |x+y|: size 3 gives (4,3), (−4,−3), (3,−7), (−3,7), (−7,4) and
        // (7,−4), all 7 steps away, so radius-3 clusters around them sit edge to edge.
        m_centerOffsets.Add(new IntVector2(m_hexGroupSize + 1,m_hexGroupSize));
        m_centerOffsets.Add(new IntVector2(- m_hexGroupSize - 1, -m_hexGroupSize));
        m_centerOffsets.Add(new IntVector2(m_hexGroupSize , - m_hexGroupSize - m_hexGroupSize - 1));
        m_centerOffsets.Add(new IntVector2(- m_hexGroupSize, + m_hexGroupSize + m_hexGroupSize + 1));
        m_centerOffsets.Add(new IntVector2(- m_hexGroupSize - m_hexGroupSize - 1, + m_hexGroupSize + 1));
        m_centerOffsets.Add(new IntVector2(+ m_hexGroupSize + m_hexGroupSize + 1, - m_hexGroupSize - 1));

        CalculateCenters(new IntVector2(0,0), m_hexGroupRingNumber);

        Reset();
    }

    
    #region auxiliar_methods

    /// <summary>
    /// Squared world distance rather than true distance: at size 1 a neighbour costs 0.75 and a
    /// cell two steps away in a straight line costs 3. Used both as edge weight and as the search
    /// heuristic.
    /// </summary>
    public float DistanceHeuristic(HexCell a, HexCell b)
    {
        return (a.transform.position - b.transform.position).sqrMagnitude;
    }

    public HexCell GetHexCell(IntVector2 coordinate)
    {
        // Yields null for coordinates with no cell, including destroyed ones.
        HexCell hexCell = null;
        m_hexagonMap.TryGetValue(coordinate, out hexCell);
        return hexCell;
    }

    public HexCell GetHexCell(Vector3 position)
    {
        // Rounds the position's x and z to the nearest grid coordinate before the lookup.
        return GetHexCell(Vector3ToIntVector(position));
    }

    #endregion

    private void DestroyHexcell(HexCell hexcell)
    {
        if (OnHexcellDestroyed != null)
        {
            OnHexcellDestroyed(hexcell);
        }

        // Must run before the removal below, since it looks the cell up by coordinate and reads
        // its TerrainNode.
        CheckForIsland(hexcell.Coordinate);

        m_hexagonMap.Remove(hexcell.Coordinate);
        m_staticTerrain.RemoveNode(hexcell.TerrainNode);

        // Every stored index above the removed one drops by one: with cells at nodes 3, 4 and 7
        // and node 4 removed, 7 becomes 6 and 3 stays.
        foreach (var item in m_hexagonMap)
        {
            if (item.Value.TerrainNode > hexcell.TerrainNode)
            {
                item.Value.TerrainNode--;
            }
        }
        Building building = hexcell.GetCreatedBuilding();
        if (building == null)
        {
            Debug.LogError("Trying to remove an hexcell without a building");
            return;
        }
        // Damage equal to the building's full Life is applied, then the owning player, if any,
        // gives the building up.
        building.ApplyDamage(building.Life);

        PlayerBase player = building.GetPlayer();
        if (player != null)
        {
            player.RemoveOwnership(building);
        }
        Destroy(hexcell.gameObject);
        // Unity destroys the GameObject at the end of the frame, but the cell leaves the update
        // list here, so it is not updated again.
        ReconstructToUpdateHexcellList();
    }

    private void ReconstructToUpdateHexcellList()
    {
        // Replaces the previous contents with every live cell from m_hexagonMap, in dictionary
        // order.
        m_toUpdateHexcells.Clear();
        foreach (var item in m_hexagonMap)
        {
            m_toUpdateHexcells.Add(item.Value);
        }
    }

    #region unity_methods
    private void Update()
    {
        UpdateMapDestruction();

        // StartCoroutine runs UpdateHexcells up to its first yield at once, so every cell is
        // updated inside this call. It runs after UpdateMapDestruction, so a cell destroyed this
        // frame is already out of the list.
        StartCoroutine(UpdateHexcells());

        // Releasing V toggles the vibration applied in UpdateHexcells.
        if (Input.GetKeyUp(KeyCode.V))
        {
            m_soundVibration = !m_soundVibration;
        }
    }

    private IEnumerator UpdateHexcells()
    {
        // Updates movement before the cell's own update, then, with vibration on, passes a quarter
        // of the cell's assigned frequency to Vibrate.
        int i = 0;
        while (i < m_toUpdateHexcells.Count)
        {
            HexCell hexcell = m_toUpdateHexcells[i];
            hexcell.UpdateMovement();
            hexcell.UpdateHexcell();
            if (m_soundVibration)
            {
                hexcell.Vibrate(GameLogic.m_instance.m_soundController.GetFrequency(hexcell.m_assignedFrequencyIndex) * 0.25f);
            }
            i++;
        }
        yield return 0;
    }

    private void UpdateMapDestruction()
    {
        // leave function if there's no hexagons to destroy
        if (m_toDestroyHexagons.Count == 0)
            return;
        // The timer runs only while the queue is non-empty; at zero it restarts at the full
        // interval and any overshoot is dropped. With a 0.5 s interval at 60 frames per second,
        // about 30 frames pass per cell.
        m_timeToDestroyNextHexagon = m_timeToDestroyNextHexagon - Time.deltaTime;

        if (m_timeToDestroyNextHexagon <= 0)
        {
            // delay to destroy the next hexagon
            m_timeToDestroyNextHexagon = m_secondsPerHexagonDestruction;

            // get target hexagon (last in list)
            IntVector2 target = m_toDestroyHexagons[m_toDestroyHexagons.Count - 1];
            // Removing the last entry avoids shifting the list and, after SetUpWorldDestruction,
            // gives the farthest remaining cell unless AddHexagonToBeDestroyed has appended one
            // since.
            m_toDestroyHexagons.RemoveAt(m_toDestroyHexagons.Count - 1);

            HexCell item = GetHexCell(target);
            DestroyHexcell(item);
        }
    }
    #endregion

    public IEnumerator SetFogOfWarVisibleHexcells(List<IntVector2> coordinateList)
    {
        // All work happens before the single yield, so running this as a coroutine delays nothing.
        // Every cell not in the list is occluded; List.Contains scans linearly, so the cost is
        // cells times list length.
        foreach (KeyValuePair<IntVector2, HexCell> hexcellPair in m_hexagonMap)
        {
            hexcellPair.Value.Occluded = !coordinateList.Contains(hexcellPair.Key);
        }
        yield return 0;
    }

    public void Reset()
    {
        // Iterates a copy because DestroyHexcell removes entries from m_hexagonMap, which would
        // invalidate an enumerator over the dictionary itself.
        List<KeyValuePair<IntVector2, HexCell>> copy = m_hexagonMap.ToList();
        foreach (KeyValuePair<IntVector2, HexCell> item in copy)
        {
            DestroyHexcell(item.Value);
        }

        // Order matters: cells must exist before links, types and frequencies are assigned, and
        // the update list is filled last from the finished map.
        CreateWorld();
        CreateTerrainLinks();
        PopulateWorld();
        AssignHexcellFrequencies();
        ReconstructToUpdateHexcellList();
        m_toDestroyHexagons.Clear();

        if (m_worldDestructionEnabled)
        {
            // Every live cell is queued, then sorted so destruction proceeds from the edge inward.
            foreach (HexCell hexcell in m_toUpdateHexcells)
            {
                AddHexagonToBeDestroyed(hexcell);
            }
            SetUpWorldDestruction();
        }
    }
}
