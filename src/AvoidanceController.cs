/*
 * Renders a top-down avoidance map with an orthographic camera that follows the furthest entity,
 * then reads it back to give each registered pathfinder a push direction. Start sizes a render
 * texture from range and the map's depth, and fills the empty area with a neutral-coloured ground
 * quad. Update moves the camera and stores the covered area's lower corner in LeftBot. After the
 * camera renders, AvoidanceReader calls UpdatePathfindersPosition. That method samples one pixel
 * under each pathfinder inside the area and decodes its red and green channels into an XZ vector.
 */
using Core.Enums;
using Core.InGameModels;
using System;
using System.Collections.Generic;
using Core;
using ZenleRix;
using ZenleRix;
using UnityEngine;
using Object = UnityEngine.Object;

public class AvoidanceController : DestroyableSingleton<AvoidanceController>
{
	/// <summary>
	/// Layers the avoidance camera renders; Start copies this onto the camera.
	/// </summary>
	public LayerMask cullMask;
      #pragma warning restore 0649
    public Camera Cam
    {
        get;
        private set;
    }
    #pragma warning disable 0649
    public Shader justColorShader;
    /// <summary>
    /// World units per texture pixel; 0.25 gives four pixels per unit, so a 100-unit range becomes
    /// 400 pixels wide.
    /// </summary>
    public float stepResolution = 0.25f;
    /// <summary>
    /// World width of the sampled area along X; Start rounds it up.
    /// </summary>
    public float range = 100f;
    public float othroSize = 15f;
    public Transform Trans
    {
        get;
        private set;
    }

    public RenderTexture RenderTex
    {
        get;
        private set;
    }
    /// <summary>
    /// World X and Z of the covered area's minimum corner, stored as x and y. It stays zero until
    /// the first Update, and sampling waits until then.
    /// </summary>
    public Vector2 LeftBot
    {
        get;
        private set;
    }
    public Vector2 Size
    {
        get;
        private set;
    }
    
    /// <summary>
    /// A 1x1 readback buffer shared by every pixel sample and created on first use.
    /// </summary>
    Texture2D captureTex = null;
    List<MoverPathfinder> pathfinders = new List<MoverPathfinder>();

    float lastDrawCheckPixelSphereGizmosTime = 0f;
    Color drawCheckPixelSphereGizmosColor;
    Vector3 drawCheckPixelSphereGizmosPos;
    float lastUpdatePositionsTime = 0;
    

    public void UpdatePathfindersPosition(bool setRenderTex = false)
    { 
        // The sampling interval grows as frame rate drops. At 60 fps or above the fraction clamps
        // to 1, giving 0.05 s; at 30 fps it is 0.5, giving 0.175 s.
        float updateTime = Mathf.Lerp(0.05f, 0.3f, 1f - Mathf.Clamp01(1f / Time.deltaTime / 60));
        if (lastUpdatePositionsTime + updateTime > Time.time || LeftBot == Vector2.zero)
            return;
        lastUpdatePositionsTime = Time.time;
        // ReadPixels reads from the active render texture. The reader passes false from the
        // camera's post-render callback, where the camera's target is already active.
        if (setRenderTex)
        {
            RenderTexture.active = RenderTex;
        }

        if (captureTex == null)
        {
            captureTex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        }
        Rect rect = new Rect(0,0,1,1);  
        foreach (MoverPathfinder pathfinder in pathfinders)
        {
            // Pathfinders outside the area keep whatever push direction they last had.
            if (!IsPositionInAvoidance(pathfinder.Position))
            {
                continue;
            }
            if(disabledAvoidance || pathfinder.IsForcedDisabled)
            {
                pathfinder.AvoidancePushDir = Vector3.zero;
            }
            else
            {
                // Copies the single pixel under the pathfinder into captureTex.
                rect.position = WorldToAvoidanceTexPos(pathfinder.Position);
                captureTex.ReadPixels(rect, 0, 0);
                captureTex.Apply();
                
                Color pixel = captureTex.GetPixel(0, 0);
                // The channels map 0..1 onto -1..1. The neutral background (0.5, 0.5) gives zero
                // push, while red 1 and green 0.5 give (1, 0, 0).
                Vector3 dir = new Vector3(pixel.r * 2f - 1f, 0, pixel.g * 2f - 1f);
                
                pathfinder.AvoidancePushDir = dir;
            }
        }
        if (setRenderTex)
        {
            RenderTexture.active = null;
        }
    }

    /// <summary>
    /// Offsets world X and Z from LeftBot, clamps them to Size minus one, then divides by
    /// stepResolution. With LeftBot.x 20 and pos.x 30, the offset 10 becomes pixel 40. The clamp
    /// keeps the 1x1 read inside the texture.
    /// </summary>
    public Vector2 WorldToAvoidanceTexPos(Vector3 pos)
    {
        return new Vector2
        {
            x = (Mathf.Clamp(pos.x - LeftBot.x, 0, Size.x - 1)) / stepResolution,
            y = (Mathf.Clamp(pos.z - LeftBot.y, 0, Size.y - 1)) / stepResolution,
        };
    }

    /// <summary>
    /// True only strictly inside the rectangle that starts at LeftBot and spans Size, with world Z
    /// compared against LeftBot.y; points on an edge count as outside.
    /// </summary>
    public bool IsPositionInAvoidance(Vector3 pos)
    {
        if(pos.x > LeftBot.x)
        {
            if (pos.x < LeftBot.x + Size.x)
            {
                if (pos.z > LeftBot.y)
                {
                    if (pos.z < LeftBot.y + Size.y)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void Register(MoverPathfinder moverPathfinder)
    {
        pathfinders.Add(moverPathfinder);
    }

    protected override void Awake()
    {
        base.Awake();

        // Facing straight down, the camera's view maps world X and Z onto the texture.
        Cam = gameObject.AddComponent<Camera>(); //setup in start
        Trans = transform;
        Trans.forward = Vector3.down;

        // One command shows the texture on a quad; the other zeroes the push of in-area
        // pathfinders.
        DebugConsole.RegisterCommand("debugavoidance", DebugAvoidance, null);
        DebugConsole.RegisterCommand("disableavoidance", DisableAvoidance, null);
    }

    /// <summary>
    /// Creates a quad parented to the controller and sized to Size, showing the live render texture
    /// at world height zero.
    /// </summary>
    static object DebugAvoidance(string[] args)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
        var quadRenderer = go.GetComponent<Renderer>();
        quadRenderer.material.shader = Shader.Find("Galmetec/Particles/AlphaBlend/AlwaysVisible");
        quadRenderer.material.SetTexture("_MainTex", DestroyableSingleton<AvoidanceController>.instance.RenderTex);
        go.transform.parent = DestroyableSingleton<AvoidanceController>.instance.transform;
        var size = DestroyableSingleton<AvoidanceController>.instance.Size;
        go.transform.ResetLocals();
        go.transform.localScale = new Vector3(size.x, size.y, 1);
        go.transform.position = new Vector3(go.transform.position.x, 0, go.transform.position.z);
		return "DebugEnabled";
    }

    void Start() //Start after Awake to set up parameters from settings
    {
        MapSettings mapSettings = DestroyableSingleton<MapSettings>.instance;
        // Example: range 100 and a map depth of 30.5 give Size (100, 31). At 0.25 units per pixel
        // that is a 400x124 texture.
        Size = new Vector2(Mathf.Ceil(range), Mathf.Ceil(mapSettings.mapSize.y));

        float w = Size.x / stepResolution;
        float h = Size.y / stepResolution;

        RenderTex = new RenderTexture(Mathf.RoundToInt(w), Mathf.RoundToInt(h), 0, RenderTextureFormat.ARGB32);
        RenderTex.name = "AvoidanceTex";
        RenderTex.filterMode = FilterMode.Bilinear;
        RenderTex.autoGenerateMips = false;
        RenderTex.wrapMode = TextureWrapMode.Clamp;
        Cam.targetTexture = RenderTex;
        Cam.cullingMask = cullMask.value;
        Cam.orthographic = true;
        // The orthographic size is half the height (15.5 in that example). With the texture's
        // aspect, the view spans 31 by 100 units, matching Size.
        Cam.aspect = (float)RenderTex.width / (float)RenderTex.height;
        Cam.orthographicSize = Size.y * 0.5f;
        Cam.clearFlags = CameraClearFlags.SolidColor;
        // This colour decodes to zero push.
        Cam.backgroundColor = new Color(.5f, 0.5f, 0, 1);
        
        gameObject.AddComponent<AvoidanceReader>();

        //Setting up ground we need to have sample (to not avoid if sample is empty)
        GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        // The quad sits 100 units below the camera and is drawn early with render queue 10. It
        // fills the area with the same neutral colour, so uncovered pixels still decode to zero
        // push.
        quad.layer = LayerMask.NameToLayer("Avoidance");
        var quadRenderer = quad.GetComponent<Renderer>();
        quadRenderer.material.shader = justColorShader;
        quadRenderer.material.SetColor("_Color", new Color(.5f, 0.5f, 0, 1));
        quadRenderer.material.renderQueue = 10;
        quad.transform.parent = transform;
        quad.transform.ResetLocals();
        quad.transform.localScale = new Vector3(Size.x, Size.y, 1);
        quad.transform.position = new Vector3(quad.transform.position.x, quad.transform.position.y - 100, quad.transform.position.z);
        
        //remove colider
        Collider colider = quad.GetComponent<Collider>();
        // Removing the collider keeps the quad out of physics queries.
        if (colider) Destroy(colider);
    }

    void Update()
    {
        // Skips until the camera and texture exist and an attacking player and game setup are
        // present. In build mode the whole controller object is destroyed.
        if(Cam == null || RenderTex == null || GameplayManager.instance.AttackerPlayer==null || GameplayManager.instance.GameSetup == null || GameplayManager.instance.GameSetup.isBuildMode)
        {
            if (GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode)
                Destroy(gameObject);
            return;
        }

        Vector3 pos = GameProgressChecker.instance.FurthestEntity;
        // Shifts the view a quarter of its width toward +X for the East team and toward -X
        // otherwise; with Size.x 100 that is 25 units.
        if (GameplayManager.instance.AttackerPlayer.Team == Team.East)
			pos.x += Size.x * 0.25f;
        else
			pos.x -= Size.x * 0.25f;
        Trans.position = pos;

        //Update Coords for easier array sampling
        LeftBot = Cam.ViewportToWorldPoint(Vector3.zero).ToVec2XZ();
    }
    
    /// <summary>
    /// Editor gizmos show the covered rectangle, each pathfinder's push ray and the probe sphere.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (Cam != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(LeftBot.ToVec3XZAndY(transform.position.y) + Size.ToVec3XZ() * .5f, Size.ToVec3XZ());

            Gizmos.color = new Color(1, .5f, .5f);
            foreach ( MoverPathfinder pathfinder in pathfinders)
            {
                Gizmos.DrawRay(pathfinder.Position, pathfinder.AvoidancePushDir);
            }

            DrawCheckPixelSphereGizmos();
        }
    }

    /// <summary>
    /// Draws the probe sphere with its last stored position and colour.
    /// </summary>
    private void DrawCheckPixelSphereGizmos()
    {
        Gizmos.color = drawCheckPixelSphereGizmosColor;
        Gizmos.DrawSphere(drawCheckPixelSphereGizmosPos, 0.5f);
    }

    private void RefreshSphereCheckGizmos()
    {
        if (lastDrawCheckPixelSphereGizmosTime + 0.1f < Time.time)
        {
            lastDrawCheckPixelSphereGizmosTime = Time.time;
            

            RenderTexture.active = RenderTex;
            if (captureTex == null)
            {
                captureTex = new Texture2D(1, 1, TextureFormat.RGB24, false);
            }
            Rect rect = new Rect(0, 0, 1, 1);

            Camera cam = CameraController.instance.Cam;
            if (cam)
            {
                drawCheckPixelSphereGizmosPos = MathSupport.CalcHitPointWithGround(cam.ScreenPointToRay(Input.mousePosition), 0f);
                drawCheckPixelSphereGizmosColor = Color.white;
                if (IsPositionInAvoidance(drawCheckPixelSphereGizmosPos))
                {
                    rect.position = WorldToAvoidanceTexPos(drawCheckPixelSphereGizmosPos);
                    captureTex.ReadPixels(rect, 0, 0);
                    captureTex.Apply();

                    Color pixel = captureTex.GetPixel(0, 0);
                    drawCheckPixelSphereGizmosColor = pixel;
                }
            }

            RenderTexture.active = null;
        }
    }

    bool disabledAvoidance = false;
    /// <summary>
    /// Once this flag is set, every later sample gives in-area pathfinders zero push.
    /// </summary>
    object DisableAvoidance(string[] arg)
    {
        disabledAvoidance = true;
        return "Disabled";
    }
}
