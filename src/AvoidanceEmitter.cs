/*
 * Gives each emitter a drawer object, loaded from resources and scaled by radius, and keeps it
 * under the emitter each frame, 10 units below the avoidance controller. Each frame it also passes
 * the emitter's position and inverse radius to the drawer's material. Start creates the drawer and
 * parents it under a shared "_AvoidanceDrawers" object. The drawer is shown or hidden along with
 * the component and destroyed with it.
 */
using Core;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;

public class AvoidanceEmitter : MonoBehaviour
{
	/// <summary>
	/// Sets the drawer's uniform scale, and its inverse goes to the material's _Position.w.
	/// </summary>
	public float radius;
	public Vector3 Position
    {
        get
        {
            return Trans.position;
        }
        set
        {
            Trans.position = value;
        }
    }

    public Transform AvoidanceDrawer
    {
        get;
        private set;
    }

    public Material AvoidanceDrawerMaterial
    {
        get;
        set;
    }

    public Transform Trans
    {
        get;
        set;
    }

    public void Update()
    {
        if (AvoidanceController.instance == null)
            return;

        Vector3 pos = Position;
        // Drawer height tracks the controller, 10 units below its camera, which keeps it above the
        // ground quad 100 units down.
        pos.y = AvoidanceController.instance.Trans.position.y - 10f;
        if (AvoidanceDrawer == null)
        {
            Debug.LogError("AvoidanceDrawer is null");
            return;
        }
        AvoidanceDrawer.position = pos;
        AvoidanceDrawer.rotation = Trans.rotation;
        if (AvoidanceDrawerMaterial == null)
        {
            Debug.LogError("AvoidanceDrawerMaterial is null");
            return;
        }
        // The w component carries 1 / scale, so a radius of 4 gives 0.25.
        AvoidanceDrawerMaterial.SetVector("_Position", new Vector4(Position.x, Position.y, Position.z, 1f / AvoidanceDrawer.localScale.x));
    }

    void Awake()
    {
        Trans = transform;
    }

    void Start()
    {
        if (GameplayManager.instance != null && GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode)
        {
            // In build mode the component removes itself before any drawer is created.
            Destroy(this);
            return;
        }

        AvoidanceDrawer = Instantiate(Resources.Load<Transform>("Other/AvoidanceDrawerEmitter"), Trans.position + Vector3.down, Quaternion.identity);

        GameObject empty = GameObject.Find("_AvoidanceDrawers");
        if (empty == null) empty = new GameObject("_AvoidanceDrawers");
        Transform parent = empty.transform;
        AvoidanceDrawer.parent = parent;

        AvoidanceDrawer.localScale = new Vector3(radius, radius, radius);

        // Renderer.material returns a per-renderer instance, which OnDestroy destroys.
        AvoidanceDrawerMaterial = AvoidanceDrawer.GetComponentInChildren<Renderer>().material;
    }

    void OnEnable()
    {
        if (AvoidanceDrawer)
            AvoidanceDrawer.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        if (AvoidanceDrawer)
            AvoidanceDrawer.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (AvoidanceDrawer != null && AvoidanceDrawer.gameObject != null)
            Destroy(AvoidanceDrawer.gameObject);

        AvoidanceDrawer = null;
        if (AvoidanceDrawerMaterial != null)
            Destroy(AvoidanceDrawerMaterial);
        AvoidanceDrawerMaterial = null;
    }

    /// <summary>
    /// Disables the emitter on entering Dead and re-enables it on leaving Dead, which hides or
    /// shows the drawer through OnEnable and OnDisable.
    /// </summary>
    void OnStateChanged(Entity target, EntityState before, EntityState after)
    {
        if (before != after)
        {
            if (after == EntityState.Dead)
            {
                this.enabled = false;
            }
            if (before == EntityState.Dead)
            {
                this.enabled = true;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
