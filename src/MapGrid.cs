/*
 * Divides the map rectangle from MapSettings into a grid of hex or square cells and tracks what
 * occupies each cell. GetFieldInstanceByGridPosition builds each cell by testing sample points
 * against the navmesh and the MapSettings build area. It returns an empty, out-of-navmesh or
 * out-of-build-area field. GenerateFields builds the grid from scratch, RetrieveFields resizes it
 * while keeping existing cells, and Take and Free swap single cells. Lookups between cell
 * coordinates and world positions scan every cell.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenleRix;
using UnityEngine.AI;
using System.Linq;

[ExecuteInEditMode]
public class MapGrid : DestroyableSingleton<MapGrid>
{
    /// <summary>
    /// Hex half-extents: columns are 7 units apart and rows 2.025 units apart, and odd rows shift
    /// 3.5 units along x.
    /// </summary>
    public static readonly Vector2 HexExt = new Vector2(3.5f, 1.35f);
    public Mesh hexMesh;

    public MapGridType gridType = MapGridType.Hex;

    public float fieldSize = 5f;
    /// <summary>
    /// Scales hex mesh vertices into world offsets when sampling a hex cell's corners.
    /// </summary>
    public float hexScale = 4.5f;

    public bool showGrid;
    public bool fieldTypeToggle;

    public bool showNavmeshPoints;

    /// <summary>
    /// Hex cells with any corner less than this far in x past the arena's left point become out of
    /// build area.
    /// </summary>
    public float buildBlockRangeFromStartOfMap = 20f;

    #region properities
    public IMapGridField[][] Fields
    {
        get
        {
            // Returns the live array, indexed [x][y].
            return fields;
        }
    }

    public HashSet<MapGridElement> RegisteredElements
    {
        get
        {
            return registeredElements;
        }
    }

    public MapSettings MapSettings
    {
        get
        {
            // Looked up once and cached, but searched again on every access while none is found.
            if (mapSettings == null)
            {
                mapSettings = FindObjectOfType<MapSettings>();
            }
            return mapSettings;
        }
    }

    #endregion

    private MapSettings mapSettings;
    private HashSet<MapGridElement> registeredElements = new HashSet<MapGridElement>();


    private IMapGridField[][] fields;

    public void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, so the grid is
        // rebuilt then.
        GenerateFields();
    }

    public void GenerateFields()
    {

        var mapSize = GetMapSizeInFields();
        fields = new IMapGridField[(int)mapSize.x][];

        for (int x = 0; x < mapSize.x; x++)
        {
            fields[x] = new IMapGridField[(int)mapSize.y];
            for (int y = 0; y < mapSize.y; y++)
            {
                fields[x][y] = GetFieldInstanceByGridPosition(x, y);
            }
        }
    }

    public void RetrieveFields()
    {
        var mapSize = GetMapSizeInFields();

        var newFields = new IMapGridField[(int)mapSize.x][];

        for (int x = 0; x < mapSize.x; x++)
        {
            newFields[x] = new IMapGridField[(int)mapSize.y];
        }

        for (int x = 0; x < newFields.Length; x++)
        {
            for (int y = 0; y < newFields[x].Length; y++)
            {
                // Cells outside the old array, or every cell when there is no old array, start as
                // null and are computed.
                var field = (fields != null && x < fields.Length && y < fields[x].Length ? fields[x][y] : null);
                if (field == null || field.GridFieldType == Core.Enums.MapGridFieldType.OutOfBuildArea)
                {
                    // Out of build area is only produced after the navmesh test passes, so such a
                    // cell is rechecked against the build limit alone. Kept cells, including
                    // occupied ones, carry over unchanged.
                    field = GetFieldInstanceByGridPosition(x, y, field!=null);
                }
                newFields[x][y] = field;
            }
        }
        fields = newFields;
    }

    public void Take(Vector2 fieldCoordinates, IMapGridField field)
    {
        Take((int)fieldCoordinates.x, (int)fieldCoordinates.y, field);
    }
    public void Take(int x, int y, IMapGridField field)
    {
        // Out-of-range coordinates are logged and ignored rather than thrown.
        if (x < 0 || y < 0 || fields.Length <= x || fields[x].Length <= y)
        {
            Debug.LogError(StringExtensions.SetArgs("Unable to take grid pos {0}:{1} because its out of fields size: {2}x{3}", x, y, fields.Length, fields[0].Length));
            return;
        }
        fields[x][y] = field;
    }

    public void Free(Vector2 fieldCoordinates)
    {
        Free((int)fieldCoordinates.x, (int)fieldCoordinates.y);
    }

    public void Free(int x, int y)
    {
        // Expects in-range coordinates. The freed cell skips the navmesh test and becomes empty
        // inside the build limit distance, or out of build area beyond it.
        fields[x][y] = GetFieldInstanceByGridPosition(x, y, true);
    }

    public bool IsFieldFree(Vector2 fieldCoordinates)
    {
        return IsFieldFree((int)fieldCoordinates.x, (int)fieldCoordinates.y);
    }
    public bool IsFieldFree(Vector2Int fieldCoordinates)
    {
        return IsFieldFree(fieldCoordinates.x, fieldCoordinates.y);
    }

    public bool IsFieldFree(int x, int y)
    {
        // Only Empty counts as free; any other field placed by Take, or an out-of-navmesh or
        // out-of-build-area cell, does not.
        return fields[x][y].GridFieldType == Core.Enums.MapGridFieldType.Empty;
    }


    /// <param name="maxDistance">max distance from fieldPos value to XZ pos, value == 0 == infinite find</param>
    public Vector2 FindClosestField(Vector3 pos, float maxDistance = 0f)
    {
        // Checks every cell. The comparison is strict, so on a tie the first cell found wins,
        // which is the lowest x, then the lowest y.
        var sizeInFields = GetMapSizeInFields();
        float closestDist = Mathf.Infinity;
        Vector2 coordinates = Vector2.zero;
        Vector3 possiblePos = Vector3.zero;
        for (int x = 0; x < sizeInFields.x; x++)
        {
            for (int y = 0; y < sizeInFields.y; y++)
            {
                var pos2 = FieldCoordinatesToPos(new Vector2(x, y));

                // Cells are ranked by XZ distance, but the maxDistance limit below uses full 3D
                // distance.
                float dist = (pos - pos2).SqrMagnitudeXZ();
                if (dist < closestDist)
                {
                    closestDist = dist;
                    coordinates = new Vector2(x, y);
                    possiblePos = pos2;
                }
            }
        }

        if(maxDistance > 0f)
        {
            if(Vector3.Distance(pos, possiblePos) > maxDistance)
            {
                // (-1,-1) means no cell lies within maxDistance; a maxDistance of zero or less
                // disables the limit.
                return -Vector2.one;
            }
        }

        return coordinates;
    }

    public Vector2Int FindClosestLeftFieldFor2X2(Vector3 pos)
    {
        // Shifts the query half a cell toward -x so the result is the left cell of a two-wide
        // footprint centred on pos; with fieldSize 5 the shift is 2.5 units.
        var target = Vector2Int.RoundToInt(FindClosestField(pos - Vector3.right * fieldSize * 0.5f));
        return target;
    }


    public bool FindClosestFieldPos(Vector3 pos, out Vector3 closestFieldPos, bool findFree = false)
    {
        var sizeInFields = GetMapSizeInFields();
        // closestFieldPos stays (0,0,0) when no cell qualifies; with findFree only free cells
        // are considered.
        closestFieldPos = Vector3.zero;
        float closestDist = Mathf.Infinity;
        bool found = false;
        for (int x = 0; x < sizeInFields.x; x++)
        {
            for (int y = 0; y < sizeInFields.y; y++)
            {
                var pos2 = FieldCoordinatesToPos(new Vector2(x, y));
                if (Vector3.Distance(pos, pos2) < closestDist)
                {
                    // With findFree, the nearest free cell wins even if an occupied cell is
                    // closer. found stays false only when no cell qualifies.
                    if (!findFree ||
                        (findFree && IsFieldFree(x, y)))
                    {
                        closestDist = Vector3.Distance(pos, pos2);
                        closestFieldPos = pos2;
                        found = true;
                    }

                }
            }
        }

        return found;
    }

    public Vector3 FieldCoordinatesToPos(Vector2Int fieldCoordinates)
    {
        return FieldCoordinatesToPos(new Vector2(fieldCoordinates.x, fieldCoordinates.y));
    }

    public Vector3 FieldCoordinatesToPos(Vector2 fieldCoordinates)
    {
        var startPos = MapSettings.mapLeftBot + new Vector2(fieldSize / 2f, fieldSize / 2f);

        if (gridType == MapGridType.Hex)
        {
            float x = fieldCoordinates.x;
            float y = fieldCoordinates.y;
            if (y % 2 == 0)
            {
                return startPos.ToVec3XZ() + new Vector3(x * HexExt.x * 2, 0, y * HexExt.y * 1.5f);
            }
            else
            {
                // Odd rows shift half a column; e.g. cell (2,1) lies 14 + 3.5 = 17.5 units along x
                // and 2.025 along z from startPos.
                return startPos.ToVec3XZ() + new Vector3(x * HexExt.x * 2 + HexExt.x, 0, y * HexExt.y * 1.5f);
            }
        }

        // Square cells are fieldSize apart; with fieldSize 5, cell (2,3) is 10 and 15 units from
        // startPos.
        return startPos.ToVec3XZ() + new Vector3(fieldCoordinates.x, 0, fieldCoordinates.y) * fieldSize;
    }

    #region Initialization 

    public void Register(MapGridElement element)
    {
        if (registeredElements.Contains(element))
        {
            return;
        }

        registeredElements.Add(element);
    }

    void Start()
    {

    }
    #endregion

    public Vector2 GetMapSizeInFields()
    {
        if (gridType == MapGridType.Hex)
        {
            // Hex columns are 7 units wide and rows are counted at 2.7 units; e.g. mapSize
            // (100,50) gives 15 by 19 cells.
            return new Vector2(Mathf.Ceil(MapSettings.mapSize.x / (HexExt.x * 2)), Mathf.Ceil(MapSettings.mapSize.y / (HexExt.y * 2)));
        }
        // The size rounds up, so mapSize (100,52) with fieldSize 5 gives 20 by 11 cells.
        return new Vector2(Mathf.Ceil(MapSettings.mapSize.x / fieldSize), Mathf.Ceil(MapSettings.mapSize.y / fieldSize));
    }

    bool IsFieldFreeByNavmesh(Vector3 fieldPos)
    {
        NavMeshHit hit;
        if (gridType == MapGridType.Hex)
        {
            bool navSampeleGood = true;
            foreach (var vert in hexMesh.vertices)
            {
                Vector3 dirFromCenter = Quaternion.AngleAxis(90f, Vector3.up) * vert; //Must rotate 90 because hex 0 degree angle must to hit first on topRight
                Vector3 pointInHex = fieldPos + (dirFromCenter * hexScale);
                // Each corner must lie inside the build polygon, without the build limit distance,
                // and within 0.4 units of the navmesh. The loop stops at the first failing corner,
                // and a mesh with no vertices passes.
                navSampeleGood = MapSettings.IsPointInBuildArea(pointInHex, false);
                if (!navSampeleGood)
                {
                    break;
                }
                navSampeleGood = NavMesh.SamplePosition(pointInHex, out hit, 0.4f, NavMesh.AllAreas);
                if (!navSampeleGood)
                {
                    break;
                }
            }
            return navSampeleGood;
        }
        else
        {
            // Square cells sample the centre and the four edge midpoints within 0.25 units. Only
            // the centre must also lie inside the build area, build limit distance included.
            return
                   MapSettings.IsPointInBuildArea(fieldPos) &&

                   NavMesh.SamplePosition(fieldPos, out hit, 0.25f, NavMesh.AllAreas) &&
                   NavMesh.SamplePosition(fieldPos + new Vector3(-fieldSize / 2f, 0f, 0f), out hit, 0.25f, NavMesh.AllAreas) &&
                   NavMesh.SamplePosition(fieldPos + new Vector3(fieldSize / 2f, 0f, 0f), out hit, 0.25f, NavMesh.AllAreas) &&

                   NavMesh.SamplePosition(fieldPos + new Vector3(0f, 0f, fieldSize / 2f), out hit, 0.25f, NavMesh.AllAreas) &&
                   NavMesh.SamplePosition(fieldPos + new Vector3(0f, 0f, -fieldSize / 2f), out hit, 0.25f, NavMesh.AllAreas);

        }
    }

    private bool IsFieldInBuildLimitDistance(Vector3 fieldPos)
    {
        if (gridType == MapGridType.Hex)
        {
            bool buildLimitDistanceGood = true;
            foreach (var vert in hexMesh.vertices)
            {
                Vector3 dirFromCenter = Quaternion.AngleAxis(90f, Vector3.up) * vert; //Must rotate 90 because hex 0 degree angle must to hit first on topRight
                Vector3 pointInHex = fieldPos + (dirFromCenter * hexScale);
                // Every corner must be inside the build limit distance and at least
                // buildBlockRangeFromStartOfMap past the arena's left point. Square cells test
                // only the centre, and only against the limit.
                buildLimitDistanceGood = MapSettings.IsPointInBuildLimitDistance(pointInHex) && MapSettings.XDistanceFromStartOfMap(pointInHex.x) >= buildBlockRangeFromStartOfMap;
                if (!buildLimitDistanceGood)
                {
                    break;
                }
            }
            return buildLimitDistanceGood;
        }
        else
        {
            return MapSettings.IsPointInBuildLimitDistance(fieldPos);
        }
    }

    private IMapGridField GetFieldInstanceByGridPosition(int x, int y, bool ignoreNavmeshCheck = false)
    {
        IMapGridField field = null;
        var fieldPos = FieldCoordinatesToPos(new Vector2(x, y));

        // The navmesh test runs even when ignoreNavmeshCheck is set; its result is then
        // disregarded.
        bool navMeshAllows = IsFieldFreeByNavmesh(fieldPos);

        // Outcomes are checked in order: out of navmesh first, then out of build area, otherwise a
        // new empty field that records its coordinates.
        if (navMeshAllows || ignoreNavmeshCheck)
        {
            bool limitDistAllows = IsFieldInBuildLimitDistance(fieldPos);
            if (limitDistAllows)
            {
                field = new MapGridFieldEmpty(x, y);
            }
            else
            {
                field = MapGridFieldOutOfBuildArea.GetInstance();
            }
        }
        else
        {
            field = MapGridFieldOutOfNavmesh.GetInstance();
        }
        return field;
    }

}

public class MapGridFieldEmpty : IMapGridField
{
    public MapGridFieldEmpty(int x, int y)
    {
        // Keeps its grid coordinates; its field type is always Empty.
        MapGridPosition = new Vector2Int(x, y);
    }
    public Core.Enums.MapGridFieldType GridFieldType
    {
        get
        {
            return Core.Enums.MapGridFieldType.Empty;
        }
    }
    public Vector2Int MapGridPosition
    {
        get;
        private set;
    }
}
