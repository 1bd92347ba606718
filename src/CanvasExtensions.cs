/*
 * Converts positions between world space and a canvas's local coordinates, which are measured from
 * the canvas centre in units of its RectTransform sizeDelta, and finds the nearest Canvas above a
 * transform. Both conversions fall back to Camera.main and return zero when no camera is found.
 */
using UnityEngine;
using UnityEngine.UI;

public static class CanvasExtensions
{
    public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 world_position, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        if (camera != null)
        {
            Vector3 viewport_position = camera.WorldToViewportPoint(world_position);
            RectTransform canvas_rect = canvas.GetComponent<RectTransform>();

            // Viewport coordinates run 0..1, so scaling by the size and subtracting half puts the
            // origin at the centre; on a 1920x1080 canvas, viewport (1, 0) gives (960, -540).
            return new Vector2(viewport_position.x * canvas_rect.sizeDelta.x - (canvas_rect.sizeDelta.x * 0.5f),
            viewport_position.y * canvas_rect.sizeDelta.y - (canvas_rect.sizeDelta.y * 0.5f));
        }
        return Vector2.zero;
    }

    public static Vector3 CanvasToWorld(this Canvas canvas, Vector2 anchoredPosition, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        if (camera != null)
        {
            RectTransform canvas_rect = canvas.GetComponent<RectTransform>();
            // This is the inverse of WorldToCanvas: (960, -540) on a 1920x1080 canvas maps back to
            // viewport (1, 0).
            Vector2 viewport = new Vector2((anchoredPosition.x + canvas_rect.sizeDelta.x * 0.5f) / canvas_rect.sizeDelta.x,
              (anchoredPosition.y + canvas_rect.sizeDelta.y * 0.5f) / canvas_rect.sizeDelta.y);
            // The viewport z is the near clip distance, so the point lies on the camera's near plane
            // for a perspective camera.
            return camera.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, camera.nearClipPlane));
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Searching starts at the parent, so a Canvas on t itself is not returned; the recursion
    /// requires some ancestor to carry a Canvas.
    /// </summary>
    public static Canvas FindParentCanvas(Transform t)
    {
        Canvas canvas = t.parent.GetComponent<Canvas>();
        if (canvas != null)
        {
            return canvas;
        }
        else
        {
            return FindParentCanvas(t.parent);
        }
    }
}
