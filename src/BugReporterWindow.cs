/*
 * Captures the current screen, lets the user draw red strokes over it, and sends both with a
 * title, a description and the full log as a bug report. Show starts the Capture coroutine.
 * Capture renders each camera in Camera.allCameras into a half-size render texture, copies the
 * result into screenTexture and then calls Reset. Reset creates a fresh BugReport with a
 * transparent canvas texture at a fifth of the screen size, wrapped in the report's sprite. Brush
 * paints each stroke onto that canvas and also stores it, rescaled to screenshot coordinates, in
 * Report.canvasLines. SendReport passes everything to ReportSender, and OnSend hides the window,
 * drops the report and shows a success or failure popup.
 */
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BugReporterWindow : GUIViewModel {
    public static BugReporterWindow instance = null;

    public bool[] cameras = null;
    public bool Sending = false;

    private BugReport _report = null;
    public BugReport Report {
        get { return _report; }
        // ShowPanel is derived from Report being non-null, so it is raised together with Report;
        // without this, a panel bound to ShowPanel would not open or close.
        set {
            _report = value;
            NotifyProperty("Report", value);
            NotifyProperty("ShowPanel", ShowPanel);
        }
    }

    public bool ShowPanel {
        get { return Report == null ? false : true; }
    }

    private Texture2D canvasTexture = null, screenTexture = null;
    private Vector2 dragStart, dragEnd, preDrag;
    private bool _textStage = false;
    /// <summary>
    /// These scale the screen size. The screenshot is captured at half resolution and the drawing
    /// canvas at a fifth, so 1920x1080 gives 960x540 and 384x216.
    /// </summary>
    private float scaleScrennShoot = 0.5F, scaleCanvas = 0.2F;

    public bool TextStage {
        get { return _textStage; }
        set {
            _textStage = value;
            NotifyProperty("TextStage", value);
        }
    }

    #region Logic
    private Vector2 screenTextureSize {
        get {
            return scaleScrennShoot * new Vector2(Screen.width, Screen.height);
        }
    }

    private Vector2 canvasTextureSize {
        get {
            return scaleCanvas * new Vector2(Screen.width, Screen.height);
        }
    }

    public void SendReport() {
        Sending = true;
        // Strokes are sent as JSON of the canvasLines list of int arrays, so they arrive in
        // screenshot pixels, not canvas pixels. Report is only non-null after Capture has finished
        // and called Reset.
        ReportSender.SendReport(Report.Tittle, Report.Descrption, LogCatcher.FullLog.ToString(), screenTexture, Newtonsoft.Json.JsonConvert.SerializeObject(Report.canvasLines), OnSend);
    }
    #endregion

    #region ScreenCapture

    /// <summary>
    /// Рисует линию на текстуре.
    /// </summary>
    public static Texture2D PaintLine(Vector2 from, Vector2 to, float rad, Color col, float hardness, Texture2D tex) {
        float brushDiameter = rad * 2f;
        float paintRadius = rad;

        // The bounds are stored swapped, with the row range in x and the column range in y, padded
        // by the radius and clamped to the texture. A line from (10,10) to (20,10) with radius 2
        // gives mins (8,8) and maxs (12,22), so diff covers 4 rows by 14 columns.
        Vector2 mins = new Vector2(
             Mathf.Clamp(Mathf.Min(from.y, to.y) - paintRadius, 0, tex.height),
             Mathf.Clamp(Mathf.Min(from.x, to.x) - paintRadius, 0, tex.width)
        );

        Vector2 maxs = new Vector2(
           Mathf.Clamp(Mathf.Max(from.y, to.y) + paintRadius, 0, tex.height),
           Mathf.Clamp(Mathf.Max(from.x, to.x) + paintRadius, 0, tex.width)
        );

        Vector2 diff = maxs - mins;
        diff = new Vector2(Mathf.Round(diff.x), Mathf.Round(diff.y));

        float rr = rad * rad;
        float RR = ((rad + 1f) * (rad + 1f));

        // Only the bounding block is read: start column, start row, width diff.y and height
        // diff.x. That is why the row-major index below is y * diff.y + x.
        Color[] cols = tex.GetPixels((int)mins.y, (int)mins.x, (int)diff.y, (int)diff.x);

        Vector2 start = new Vector2(mins.y, mins.x);

        for (int y = 0; y < diff.x; y++) {
            for (int x = 0; x < diff.y; x++) {
                Vector2 texp = new Vector2(x, y) + start;
                // Distance is measured from the pixel centre to the nearest point of the segment,
                // which gives the stroke rounded ends.
                Vector2 ss = texp + new Vector2(0.5F, 0.5F);
                Vector2 ls = NearestPointStrict(
                    from,
                    to,
                    ss);

                float distsq = (ss - ls).sqrMagnitude;
                // Pixels more than one pixel beyond the radius keep their colour untouched.
                if (distsq > RR) {
                    continue;
                }

                float dist = Mathf.Sqrt(distsq);

                // The falloff times hardness is the blend weight toward the brush colour; when it
                // is zero, the pixel keeps its old colour.
                dist = GaussFalloff(dist, rad) * hardness;
                Color c;
                if (dist > 0) {
                    c = Color.Lerp(cols[(int)(y * diff.y + x)], col, dist);
                } else {
                    c = cols[(int)(y * diff.y + x)];
                }

                cols[(int)(y * diff.y + x)] = c;
            }

        }
        tex.SetPixels((int)start.x, (int)start.y, (int)diff.y, (int)diff.x, cols);
        tex.Apply();

        cols = null;
        GC.Collect();

        return tex;

    }

    /// <summary>
    /// Returns 360 raised to the power -(d/r)^2.5 - 0.01. That is about 0.94 at the centre and
    /// about 0.0026 at a distance equal to the radius, so strokes fade sharply toward their edge.
    /// </summary>
    public static float GaussFalloff(float distance, float inRadius) {
        return Mathf.Clamp01(Mathf.Pow(360.0f, -Mathf.Pow(distance / inRadius, 2.5f) - 0.01f));
    }

    public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point) {
        Vector3 lineDirection = lineEnd - lineStart;
        Vector3 lineDirectionNormalized = Vector3.Normalize(lineDirection);
        // The direction is normalized, so the divisor is 1 and the dot product is the distance
        // along the segment. Clamping to [0, length] keeps the result on the segment. When both
        // endpoints are equal, the normalized direction is zero and lineStart is returned.
        float closestPoint = Vector3.Dot((point - lineStart), lineDirectionNormalized) / Vector3.Dot(lineDirectionNormalized, lineDirectionNormalized);
        return lineStart + (Mathf.Clamp(closestPoint, 0.0f, Vector3.Magnitude(lineDirection)) * lineDirectionNormalized);
    }
    #endregion



    //UI
    public override void Show() {
        base.Show();
        Sending = false;
        StartCoroutine(Capture());
    }

    public void Cancel() {
        this.Hide();
        // Clearing Report also notifies ShowPanel as false.
        this.Report = null;
    }

    public void Refresh() {
        TextStage = false;
        // Discards the drawing by building a new report and a blank canvas; the captured
        // screenshot is kept.
        Reset();
    }

    protected override void Awake() {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        instance = null;
    }

    private void OnSend(bool arg1, string arg2) {
        this.Hide();
        this.Report = null;

        if (arg1) {
            PopupWindow.Show(PopupCase.BugReportSendSucceded);
        } else {
            PopupWindow.Show(PopupCase.BugReportSendFailed);
        }
    }

    private IEnumerator Capture() {

        yield return new WaitForEndOfFrame();
        Vector2 texSize = screenTextureSize;
        RenderTexture renderTexture = new RenderTexture((int)texSize.x, (int)texSize.y, 24);
        // ReadPixels below copies from the active render texture, so it must be set before the
        // read and set back to null afterwards.
        RenderTexture.active = renderTexture;

        foreach (var cam in Camera.allCameras) {
            RenderCamera(cam, renderTexture);
        }

        // RGB24 carries no alpha, and the size follows the render texture, which is half the
        // screen size.
        screenTexture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        screenTexture.Apply();

        RenderTexture.active = null;
        DestroyImmediate(renderTexture);
        GC.Collect();

        // The new report is only created here, so ShowPanel turns true once the screenshot exists.
        Reset();
    }


    private Sprite CreateSprite(Texture2D tex) {
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
    }

    private void RenderCamera(Camera camera, RenderTexture tex) {
        camera.targetTexture = tex;
        camera.Render();
        camera.targetTexture = null;
    }


    #region Editor
    private void Reset() {
        Report = new BugReport();
        // The previous canvas texture is destroyed before a new one replaces it.
        DestroyImmediate(canvasTexture);
        Vector2 size = canvasTextureSize;
        canvasTexture = new Texture2D((int)size.x, (int)size.y, TextureFormat.RGBA32, false);
        // The sprite wraps the same texture that Brush paints into, so strokes appear in it after
        // each Apply.
        Report.Sprite = CreateSprite(canvasTexture);
        canvasTexture.SetPixels(Enumerable.Repeat(Color.clear, canvasTexture.width * canvasTexture.height).ToArray());
        canvasTexture.Apply();
        GC.Collect();
        Report.canvasLines = new List<int[]>();
    }


    private void Brush(Vector2 p1, Vector2 p2) {
        // A zero end point stands for "no previous point". The stroke then collapses to p1, and
        // the equality check below drops it.
        if (p2 == Vector2.zero) {
            p2 = p1;
        }

        if (p1 == p2) {
            return;
        }
        Vector2 texScale = scaleCanvas * Vector2.one;
        // Points arrive in screen pixels. Scaling by 0.2 maps them onto the canvas, where they are
        // drawn red with radius 2 and hardness 1.
        PaintLine(Vector2.Scale(p1, texScale), Vector2.Scale(p2, texScale), 2F, Color.red, 1F, canvasTexture);

        //Double scale
        texScale = scaleScrennShoot * Vector2.one;
        // The same stroke is stored at screenshot scale and truncated to ints. For example,
        // (100,200) is recorded as (50,100), while the canvas was painted at (20,40).
        p1 = Vector2.Scale(p1, texScale);
        p2 = Vector2.Scale(p2, texScale);

        Report.canvasLines.Add(new int[] { (int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y });
    }
    #endregion


}
