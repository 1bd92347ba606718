/*
 * Buildings that occupy cells of the shared MapGrid singleton: Init copies the code name and
 * footprint size and registers the object, PlaceBuildingAtGrid releases the previous cells and
 * takes new ones, and FreeGridFromMe only releases. All three go through CalculateUsedSlotsAtGrid,
 * so the cells freed match the cells taken. The editing overrides change the editing flag only
 * when the base class accepts the request.
 */
using System.Collections;
using System.Collections.Generic;
using ZenleRix;
using UnityEngine;
using Core.Enums;

/// <summary>
/// The base Init accepts this but does not read it.
/// </summary>
public class BuildEnvironmentDynamicData
{
    
}

public abstract class BuildableEnvironment : MapGridElement
{
    private bool isEditing = false;
    public abstract BuildableEnvironmentType BuildingType{get;}
    public string CodeName {get; private set;}

    public Vector2Int LastGridPos {get; private set;}
    public int XGridSize {get; private set;}
    public int YGridSize {get; private set;}

    public override bool IsEditing 
    {
        get 
        {
            return isEditing;
        }
    }

    public override bool CanToggleEdit
    {
        get
        {
            return true;
        }
    }

    public override Vector2Int MapGridPosition => LastGridPos;

    public virtual void Init(Core.InitData.BuildableEnvironmentInitData initData, BuildEnvironmentDynamicData dynamicData)
    {
        CodeName = initData.codeName;
        XGridSize = initData.xGridSize;
        YGridSize = initData.yGridSize;
        // Registration comes after the sizes are set, so the grid sees the full init data.
        DestroyableSingleton<MapGrid>.instance.Register(this);
    }

    public virtual void PlaceBuildingAtGrid(Vector2Int gridPos)
    {
        // Old cells are freed before LastGridPos changes, because the footprint is computed from
        // LastGridPos; freeing first also leaves cells shared by old and new positions owned by
        // this object.
        if(!LastGridPos.IsEmpty)
        {
            foreach (var item in CalculateUsedSlotsAtGrid(LastGridPos, XGridSize, YGridSize))
            {
                DestroyableSingleton<MapGrid>.instance.Free(item.x, item.y);
            }
        }
        LastGridPos = gridPos;

        foreach (var item in CalculateUsedSlotsAtGrid(LastGridPos, XGridSize, YGridSize))
        {
            DestroyableSingleton<MapGrid>.instance.Take(item.x, item.y, this);
        }
    }

    public virtual void FreeGridFromMe()
    {
        if(!LastGridPos.IsEmpty)
        {
            foreach (var item in CalculateUsedSlotsAtGrid(LastGridPos, XGridSize, YGridSize))
            {
                DestroyableSingleton<MapGrid>.instance.Free(item.x, item.y);
            }
            // Reset to default(Vector2Int) once its cells are released.
            LastGridPos = default(Vector2Int);
        }
    }



    public static IEnumerable<Vector2Int> CalculateUsedSlotsAtGrid(Vector2Int gridPos, int xSize, int ySize)
    {
        // Only 1x1 and 2x2 are handled; any other size logs an error and yields no cells. A 2x2
        // footprint shifts its vertical neighbours by row parity: (3,4) gives
        // (3,4),(4,4),(3,5),(3,3), while (3,5) gives (3,5),(4,5),(4,6),(4,4).
        if(xSize == 1 && ySize == 1)
        {
            yield return gridPos;
        } else if (xSize == 2 && ySize == 2)
        {
            yield return new Vector2Int(gridPos.x, gridPos.y);
            yield return new Vector2Int(gridPos.x + 1, gridPos.y);

            if(gridPos.y % 2 == 0)
            {
                yield return new Vector2Int(gridPos.x, gridPos.y + 1);
                yield return new Vector2Int(gridPos.x, gridPos.y - 1);
            }
            else 
            {
                yield return new Vector2Int(gridPos.x + 1, gridPos.y + 1);
                yield return new Vector2Int(gridPos.x + 1, gridPos.y - 1);
            }
        }
        else Debug.LogError("Build size {0}/{1} not supported".SetArgs(xSize, ySize));
    }

    public override bool StartEditing(bool fromStash = false)
    {
        if(!base.StartEditing( fromStash)) return false;

        // Only 2x2 buildings become the BuildViewMapGrid target.
        if(XGridSize == YGridSize && XGridSize == 2)
        {
            BuildViewMapGrid.Current.Set2x2Target(this);
        }

        isEditing = true;
        return true;
    }

    public override bool StopEditing(bool noInputMode = false)
    {
        if(!base.StopEditing(false)) return false;

        isEditing = false;
        return true;
    }

    public override bool CancelEditing(bool noInputMode = false)
    {
        if(!base.CancelEditing(false)) return false;

        isEditing = false;
        return true;
    }
}
