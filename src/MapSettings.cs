/*
 * Describes the playable map: its rectangle, ground height and a build area polygon, and answers
 * whether a point may be built on. InitAreaBorder splits the polygon into a bottom and a top chain
 * sorted by x. Point tests interpolate both chains at the point's x to get a z range. A build
 * limit distance caps how far right building reaches, and the world mark is placed on that line.
 * IsPointInBuildArea and the BuildLimitDistance setter build the chains on demand if Start has not
 * run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZenleRix;

[ExecuteInEditMode]
public class MapSettings : DestroyableSingleton<MapSettings>
{
    public Vector2 mapLeftBot;
    public Vector2 mapSize;
    public float groundY;
    public Vector2 basePosition2D = Vector2.zero;

    public GameObject buildMapFrame;
    public Texture2D buildAreaMask;
    public Vector4 buildAreaMaskShaderParams;

    public Vector3[] buildArea;
    public float baseRotationY;

    public GameObject navmeshAdditional, navmeshAdditionalWalkable;

    //SPECIAL areas
    public bool enableFowTop = true;
    /// <summary>
    /// Colour channels are given as 0-255 values divided by 255.
    /// </summary>
    public Color fowTopColor = new Color(0f, 86f / 255f, 1f, 136f / 255f);
    public bool enableFowBottomAndSides = true;
    public Color fowBottomAndSidesColor = new Color(0f, 38f / 255f, 54f / 255f, 150f / 255f);

    #region private fileds
    private List<Vector3> bottomAreaLimits;
    private List<Vector3> topAreaLimits;
    private float buildLimitDistance;

    private Vector3 avgArenaLimisLeft, avgArenaLimisRight;

    private bool initedAreaBorder = false;

    private Transform worldMark;
    #endregion

    #region Properities
    public bool IsInitialized
    {
        get
        {
            return initedAreaBorder;
        }
    }

    public float BuildLimitDistance
    {
        get
        {
            return buildLimitDistance;
        }
        set
        {
            if(buildLimitDistance != value)
            {
                if (!initedAreaBorder)
                {
                    InitAreaBorder();
                }

                buildLimitDistance = value;

                // Only player builds push the limit to the frame material: x, y and z of the
                // arena's left point, with the distance in w.
                if (!Application.isEditor)
                {
                    buildMapFrame.GetComponent<Renderer>().material.SetVector("_PosDist", new Vector4(avgArenaLimisLeft.x, 
                                                                                                    avgArenaLimisLeft.y, 
                                                                                                    avgArenaLimisLeft.z, 
                                                                                                    buildLimitDistance));
                }
            }
        }
    }

    public Vector3 AvgArenaLimisLeft
    {
        get
        {
            return avgArenaLimisLeft;
        }
    }

    public Vector3 AvgArenaLimisRight
    {
        get
        {
            return avgArenaLimisRight;
        }
    }
    #endregion

    public void Start()
    {
        if (!initedAreaBorder)
        {
            InitAreaBorder();
        }
    }

    public void InitAreaBorder()
    {
        float zMiddle = 0;
        foreach (var n in buildArea)
        {
            zMiddle += n.z;
        }

        // Needs points both below and at or above the mean z; otherwise one chain is empty and the
        // indexing below throws.
        zMiddle /= buildArea.Length;

        bottomAreaLimits = new List<Vector3>();
        topAreaLimits = new List<Vector3>();
        foreach (var n in buildArea)
        {
            if (n.z < zMiddle)
            {
                bottomAreaLimits.Add(n);
            }
            else
            {
                topAreaLimits.Add(n);
            }
        }

        bottomAreaLimits.Sort(Vector3XCompare);
        topAreaLimits.Sort(Vector3XCompare);

        // Whichever chain starts further left lends its first point to the other, so both chains
        // start at the same point. E.g. bottom starting at x 0 and top at x 2 makes top start at
        // the bottom's x 0 point. The right end is treated the same way.
        if (bottomAreaLimits[0].x < topAreaLimits[0].x)
        {
            topAreaLimits.Insert(0, bottomAreaLimits[0]);
        }
        else
        {
            bottomAreaLimits.Insert(0, topAreaLimits[0]);
        }

        if (bottomAreaLimits.Last().x > topAreaLimits.Last().x)
        {
            topAreaLimits.Add(bottomAreaLimits.Last());
        }
        else
        {
            bottomAreaLimits.Add(topAreaLimits.Last());
        }

        // Both chains now share their end points, so these midpoints equal the leftmost and
        // rightmost chain points.
        avgArenaLimisLeft = (topAreaLimits[0] + bottomAreaLimits[0]) * 0.5f;
        avgArenaLimisRight = (topAreaLimits.Last() + bottomAreaLimits.Last()) * 0.5f;

        initedAreaBorder = true;
    }

    public bool IsPointInBuildArea(Vector3 pos, bool checkBuildLimitDistance = true)
    {
        if (checkBuildLimitDistance)
        {
            if (!IsPointInBuildLimitDistance(pos))
            {
                return false;
            }
        }

        if (!initedAreaBorder)
        {
            InitAreaBorder();
        }

        var zMinValue = FindClosestZPos(pos.x, bottomAreaLimits);
        var zMaxValue = FindClosestZPos(pos.x, topAreaLimits);

        // The point's z is tested against the bottom and top chains' z, interpolated at its x.
        return MathSupport.IsBetween(pos.z, zMinValue, zMaxValue);
    }

    public bool IsPointInBuildLimitDistance(Vector3 pos)
    {
        // Building is allowed up to BuildLimitDistance in x to the right of the arena's left
        // point.
        return pos.x <= avgArenaLimisLeft.x + BuildLimitDistance;
    }

    public float XDistanceFromStartOfMap(float x)
    {
        return x - avgArenaLimisLeft.x;
    }

    public void OnDrawGizmosSelected()
    {
        //Map
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(mapLeftBot.ToVec3XZAndY(groundY) + mapSize.ToVec3XZ() * 0.5f, mapSize.ToVec3XZAndY(0.01f));


        //Arena
        if (buildArea != null && buildArea.Length > 0)
        {
            // The chains are drawn only after InitAreaBorder has run and each chain has more than
            // two points. Otherwise the raw polygon is drawn in red and closed back to its first
            // point.
            if (bottomAreaLimits != null && topAreaLimits != null && bottomAreaLimits.Count > 2 && topAreaLimits.Count > 2)
            {

                Gizmos.color = Color.green;
                DrawAreaConnections(bottomAreaLimits);

                Gizmos.color = Color.blue;
                DrawAreaConnections(topAreaLimits);

                var cam = Camera.current;
                if (cam)
                {
                    // The sphere under the mouse is red outside the build area, build limit
                    // distance included, and green inside.
                    var pos = MathSupport.CalcHitPointWithGround(cam.ScreenPointToRay(Input.mousePosition), groundY);
                    if (!IsPointInBuildArea(pos))
                    {
                        Gizmos.color = Color.red;
                    }
                    else
                    {
                        Gizmos.color = Color.green;
                    }
                    Gizmos.DrawSphere(pos, 0.5f);
                }
            }
            else
            {
                Gizmos.color = Color.red;
                for (int i = 1; i < buildArea.Length; ++i)
                {
                    DrawBuildAreaConnection(buildArea[i - 1], buildArea[i]);
                }
                //end
                DrawBuildAreaConnection(buildArea[0], buildArea[buildArea.Length - 1]);
            }
        }
    }

    internal void CreateWorldMark()
    {
        if (worldMark == null)
        {
            // Created once and reused, because RemoveWorldMark only deactivates it.
            worldMark = new GameObject("WorldMark").transform;
            worldMark.SetParent(transform);
            worldMark.gameObject.AddComponent<HQLockWorldMark>();
        }
        worldMark.gameObject.SetActive(true);
        // Placed on the build limit line at 40% of the map's depth from its bottom edge; e.g.
        // mapSize.y 50 puts it 20 units in.
        worldMark.position = new Vector3(avgArenaLimisLeft.x + BuildLimitDistance, groundY, mapLeftBot.y + mapSize.y * 0.8f/2f);
    }

    internal void RemoveWorldMark()
    {
        if (worldMark != null)
        {
            worldMark.gameObject.SetActive(false);
        }
    }

    #region private
    private int Vector3XCompare(Vector3 x, Vector3 y)
    {
        return x.x.CompareTo(y.x);
    }

    private int FindClosestBorderPoint(float xPos, List<Vector3> pointList)
    {
        // Returns the index of the last point with x at or below xPos in a list sorted by x,
        // clamped to the ends. E.g. x values 0, 5 and 10 give index 1 for xPos 7, 0 for -3 and 2
        // for 12.
        int i = 0;
        for (; i < pointList.Count; ++i)
        {
            if (pointList[i].x > xPos)
            {
                --i;
                break;
            }
        }

        if(i == pointList.Count)
        {
            i = pointList.Count - 1;
        }
        if(i == -1)
        {
            i = 0;
        }

        return i;
    }


    private float FindClosestZPos(float xPos, List<Vector3> pointList)
    {
        int indexP1 = FindClosestBorderPoint(xPos, pointList);
        // At or past the last point, that point's z is returned.
        if(indexP1 + 1 >= pointList.Count)
        {
            return pointList[indexP1].z;
        }

        //linear function F(3.5)=8; F(3.6)=9.5;  F(3.55) = particle2 - part1 
        //p1 = 3.5
        //p2 = 3.6;
        //val = 3.55
        //p2 - p1 = part1
        //val - p1 = part2
        float part1 = pointList[indexP1 + 1].x - pointList[indexP1].x;
        float part2 = xPos - pointList[indexP1].x;
        var shift = part2 / part1;
        // Lerp clamps shift to 0..1, so left of the first point the first z is kept. E.g. points
        // at x 0 with z 2 and x 10 with z 6 give z 4.8 at xPos 7.
        return Mathf.Lerp(pointList[indexP1].z, pointList[indexP1 + 1].z, shift);
    }

    //końcówki sie nie łączą
    private void DrawAreaConnections(List<Vector3> list)
    {
        if (list.Count < 2)
        {
            return;
        }
        for (int i = 1; i < list.Count; ++i)
        {
            DrawBuildAreaConnection(list[i - 1], list[i]);
        }
    }

    private void DrawBuildAreaConnection(Vector3 beg, Vector3 end)
    {
        // Ten lines stacked one unit apart in y draw the edge as a wall. beg and end are struct
        // copies, so the caller's points do not move.
        const int height = 10;
        for (int i = 0; i < height; ++i)
        {
            Gizmos.DrawLine(beg, end);
            ++beg.y;
            ++end.y;
        }
    }
    #endregion
}
