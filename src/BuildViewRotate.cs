/*
 * Turns the parent EntityBuildView's entity about the world up axis while a pointer drags this
 * handle. OnDragStart stores the pointer id and the start angle of the aimed point on a horizontal
 * plane through the handle. While the handle is enabled, PointerController's drag-move event calls
 * OnDragMove. Moves from that pointer measure a new angle, rotate the entity by the difference,
 * and recheck its placement. OnDragStop marks the view as dragged and resets the pointer id.
 */
using UnityEngine;

public class BuildViewRotate : MonoBehaviour
{
    public LayerMask raycastMask;

    private Transform trans;
    private EntityBuildView buildView;

    /// <summary>
    /// -1 means no drag is active; IsDragged treats any non-negative id as dragging.
    /// </summary>
    private int dragPointerId = -1;
    private float currentAngle;

    public EntityBuildView BuildView { get { return buildView; } }
    public bool IsDragged { get { return dragPointerId > -1; } }

    public void OnDragStart(int pointerId, Vector2 screenPos)
    {
        dragPointerId = pointerId;

        Plane plane = new Plane(Vector3.up, trans.position);
        Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos);
        float distance = 0.0f;


        if (plane.Raycast(ray, out distance))
        {
            var aimPoint = ray.GetPoint(distance);

            // Vector3.Angle gives only 0–180°. Checking the sign of the cross product extends the
            // range to 0–360°, so 90° on the negative side becomes 270°.
            currentAngle = Vector3.Angle(trans.up, aimPoint - trans.position);
            if (Vector3.Cross(trans.up, aimPoint - trans.position).y < 0)
            {
                currentAngle = 360.0f - currentAngle;
            }
        }
    }

    public void OnDragMove(int pointerId, Vector2 screenPos)
    {
        if (dragPointerId != pointerId) return;

        Plane plane = new Plane(Vector3.up, trans.position);
        Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos);
        float distance = 0.0f;

        if (plane.Raycast(ray, out distance))
        {
            var aimPoint = ray.GetPoint(distance);
            var wallDir = aimPoint - trans.position;
            var newAngle = Vector3.Angle(trans.up, new Vector3(wallDir.x, 0, wallDir.z));
            if (Vector3.Cross(trans.up, new Vector3(wallDir.x, 0, wallDir.z)).y < 0)
            {
                newAngle = 360.0f - newAngle;
            }
            // currentAngle is set only in OnDragStart, so the delta is always taken against the
            // start-of-drag angle.
            buildView.Entity.Trans.Rotate(Vector3.up, newAngle - currentAngle, Space.World);
            buildView.CheckPosition();
        }

    }

    public void OnDragStop(int pointerId, Vector2 screenPos)
    {
        // WasDragged is set only if a drag was started; the pointer id is not compared here.
        if(dragPointerId != -1)
        {
            buildView.WasDragged = true;
        }

        dragPointerId = -1;
    }

    private void Awake()
    {
        trans = transform;
        buildView = GetComponentInParent<EntityBuildView>();
    }

    private void OnEnable()
    {
        PointerController.instance.eventMainPointerDragMove += OnDragMove;
    }

    private void OnDisable()
    {
        // Skips unsubscribing when the controller is missing or already destroyed.
        if (PointerController.instance)
        {
            PointerController.instance.eventMainPointerDragMove -= OnDragMove;
        }
    }
}
