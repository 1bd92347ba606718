/*
 * Animates a flash across a UI Image by sliding the horizontal offset of its "_MainTex2" texture
 * on a private material copy. It also runs an optional fading cover on the second Image returned
 * by GetComponentsInChildren. Start makes the copies and sets both offsets to their start values;
 * if the Image or material is missing, it disables the component. PlayFlash restarts the sweep and
 * runs a one-shot callback at its end, and StopFlash cancels it and can run the callback early.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EvolveFlashEffectController : MonoBehaviour
{
    private Material material;
    private Image flashImage;
    private Material flashImageMaterial;

    public float speed = 20f;
    public float coverLength = 0.7f;
    
    private float timer;
    private Vector2 currentOffset = Vector2.zero;
    private Vector2 flashImageCurrentOffset = Vector2.zero;
    private float fullFlashTimer = fullFlashAnimTime;
    private bool playOnce;
    private bool haveFlashImageCover = true;
    private Action onFinishedAction;
    private Action onFlashFinished;
    private Coroutine flashCoroutine;
    
    private const float startOffset = 1f;

    private const float endOffset = -3.3f;
    
    private const float flashImageStartOffset = 1f;

    private const float flashImageEndOffset = 0f;

    private const float fullFlashAnimTime = 0.05f;
    
    public void PlayCover()
    {
        if (haveFlashImageCover)
        {
            StartCoroutine(CoverCoroutine());
        }
    }

    public void PlayFlash(Action onFlashFinished = null)
    {
        // Stopping first cancels any running sweep and drops its pending callback without calling
        // it, so only the new callback can fire.
        StopFlash();
        this.onFlashFinished = onFlashFinished;
        flashCoroutine = StartCoroutine(FlashCoroutine());
    }

    public void StopFlash(bool callOnFinishAction = false)
    {
        if (callOnFinishAction && onFlashFinished != null)
        {
            onFlashFinished();
        }
        onFlashFinished = null;

        if (flashCoroutine != null)
        {
            StopCoroutine(flashCoroutine);
            flashCoroutine = null;
        }
    }

    private void Start()
    {
        Image image = GetComponent<Image>();
        if (!image)
        {
            Debug.LogError("Image not found.");
            enabled = false;
            return;
        }

        material = image.material;
        if (!material)
        {
            Debug.LogError("Material not found.");
            enabled = false;
            return;
        }

        // Copying the material keeps offset changes from reaching other images that share the
        // original.
        material = new Material(material);
        image.material = material;
        currentOffset = material.GetTextureOffset("_MainTex2");

        Image[] images = GetComponentsInChildren<Image>();
        
        // GetComponentsInChildren includes this object's own Image, so index 1 is used as the
        // cover; with fewer than two images the cover is turned off.
        flashImage = images.Length >= 2 ? images[1] : null;
        if (!flashImage)
        {
            haveFlashImageCover = false;
        }

        if (haveFlashImageCover)
        {
            flashImageMaterial = new Material(flashImage.material);
            flashImage.material = flashImageMaterial;
            flashImageCurrentOffset = flashImageMaterial.GetTextureOffset("_MainTex2");
        }
        
        currentOffset.x = startOffset;
        material.SetTextureOffset("_MainTex2", currentOffset);

        if (haveFlashImageCover)
        {
            flashImageCurrentOffset.x = flashImageStartOffset;
            flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
        }
    }

    public void Reset()
    {
        // Places the flash at endOffset, as after a finished sweep, and returns the cover to its
        // start offset.
        currentOffset.x = endOffset;
        material.SetTextureOffset("_MainTex2", currentOffset);

        if (haveFlashImageCover)
        {
            flashImageCurrentOffset.x = startOffset;
            flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
        }
    }

    /// <summary>
    /// Moves the cover to offset 0, then fades Alpha linearly from 1 toward 0 over coverLength
    /// seconds (with 0.7, about 0.5 after 0.35 s). It then forces Alpha to 0 and moves the cover
    /// back to its start offset.
    /// </summary>
    private IEnumerator CoverCoroutine()
    {
        var time = 0f;
        flashImageCurrentOffset.x = flashImageEndOffset;
        flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
        while (time < coverLength)
        {
            time += Time.deltaTime;
            flashImageMaterial.SetFloat("Alpha", (coverLength - time) / coverLength);
            yield return null;
        }
        flashImageMaterial.SetFloat("Alpha", 0f);
        flashImageCurrentOffset.x = flashImageStartOffset;
        flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
    }

    private IEnumerator FlashCoroutine()
    {
        timer = 0f;
        
        currentOffset.x = startOffset;
        material.SetTextureOffset("_MainTex2", currentOffset);
        // With speed 20 the offset falls 20 per second, so going from 1 to -3.3 takes about 4.3 /
        // 20 ≈ 0.22 s. The last step can overshoot, which is why the value is clamped after the
        // loop.
        while (currentOffset.x >= endOffset)
        {
            currentOffset.x -= Time.deltaTime * speed;
            material.SetTextureOffset("_MainTex2", currentOffset);
            yield return null;
        }

        currentOffset.x = endOffset;
        material.SetTextureOffset("_MainTex2", currentOffset);

        // The callback is cleared after it runs, so a later StopFlash(true) does not call it
        // again.
        if (onFlashFinished != null)
        {
            onFlashFinished();
            onFlashFinished = null;
        }
    }
}
