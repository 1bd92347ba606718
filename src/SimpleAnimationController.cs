/*
 * Plays a sprite-sheet animation by shifting a material's texture offset from cell to cell. It
 * uses unscaled time, so it keeps running when Time.timeScale is 0. Awake picks and copies the
 * material and precomputes cell sizes. OnEnable restarts from frame 0 when AutoStartOnEnabled is
 * set. Update advances frames and either loops with an optional pause or deactivates the object
 * after one pass when PlayOnce is set.
 */
using UIPro;
using UnityEngine;

public class SimpleAnimationController : MonoBehaviour
{
    public int Frames = 7;
    public int Columns = 7;
    public int Rows = 1;
    public string TexturePropertyName = "_MainTex";
    public float Speed = 1;
    public bool AutoStartOnEnabled = true;
    public float interval;
    public bool SkipFrames;
    public bool PlayOnce;

    private Material material;
    private bool doUpdate;
    private int frameIx;
    private float frameTime = 1f;
    private float timer = 0;
    private float intervalTimer;
    private float columnWidth;
    private float rowHeight;

    void Awake()
    {
        // A ProImage's material is copied so offset changes don't reach other images sharing it,
        // while Renderer.material already returns a per-renderer instance.
        if (GetComponent<ProImage>())
        {
            material = new Material(GetComponent<ProImage>().material);
            GetComponent<ProImage>().material = material;
        }
        else
        {
            material = GetComponent<MeshRenderer>().material;
        }

        doUpdate = false;
        // One pass lasts one second at Speed 1, e.g. 7 frames gives about 0.143 s per frame.
        frameTime = 1f / Frames;
        columnWidth = 1f/Columns;
        rowHeight = 1f/Rows;

        if (!material)
        {
            AutoStartOnEnabled = false;
            Debug.LogError("No MeshRenderer or ProImage found.");
        }
    }
    
    private void Update()
    {
        if (!doUpdate)
            return;

        if (intervalTimer > Time.unscaledTime)
            return;

        timer += Time.unscaledDeltaTime*Speed;

        bool doUpdateAnimation = false;

        if (timer >= frameTime)
        {
            if (SkipFrames)
            {
                // Catches up after a long frame, e.g. timer 0.30 with frameTime 0.1 skips 3 frames
                // with nothing left over. This path sets no interval pause.
                var skipFramesNum = (int)(timer/frameTime);
                timer -= (skipFramesNum*frameTime);
                frameIx += skipFramesNum;

                while (frameIx >= Frames)
                {
                    if (PlayOnce)
                    {
                        gameObject.SetActive(false);
                        break;
                    }
                    else
                    {
                        frameIx -= Frames;
                    }
                }
            }
            else
            {
                // Drops leftover time and advances exactly one frame, and wrapping back to 0
                // starts the interval pause.
                timer = 0f;
                ++frameIx;

                if (frameIx >= Frames)
                {
                    if (PlayOnce)
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        frameIx = 0;
                        intervalTimer = Time.unscaledTime + interval;
                    }
                }
            }

            doUpdateAnimation = true;
        }


        if (doUpdateAnimation)
        {
            // frameIxPerRow is the row, read top row first. E.g. frameIx 9, Columns 7, Rows 2
            // gives row 1, x = 2/7 and y = 1 - 2*0.5 = 0, since texture V runs bottom-up.
            var frameIxPerRow = frameIx/Columns;
            material.SetTextureOffset(TexturePropertyName, new Vector2((frameIx - frameIxPerRow*Columns) * columnWidth, 1 - (frameIxPerRow + 1) * rowHeight));
        }
    }

    void OnEnable()
    {
        if (AutoStartOnEnabled)
            startAnimation();
    }

    void OnDisable()
    {
        doUpdate = false;
    }

    private void StartAnimation()
    {
        startAnimation();
    }

    private void startAnimation()
    {
        doUpdate = true;
        frameIx = 0;
        timer = 0;
        material.SetTextureOffset(TexturePropertyName, Vector2.zero);
    }
}
