/*
 * Fits a RectTransform inside a container size, centred on its parent, keeping its current aspect
 * ratio; the Image overload takes that ratio from the image's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public static class RectTransformExtensions
{
	public static void ResizeToContainer(this RectTransform rectTransform, Rect containerRect) {		
		float aspect = rectTransform.rect.width / rectTransform.rect.height;
		rectTransform.pivot = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
		rectTransform.anchoredPosition = Vector2.zero;
		Vector2 sz = new Vector2(Mathf.Floor(containerRect.width), Mathf.Floor(containerRect.height));
		// Height is fitted first, then width if too wide: a 200x100 rect in a 300x250 container
		// gets 500x250, then 300x150.
		rectTransform.sizeDelta = new Vector2(Mathf.Floor(sz.y * aspect), sz.y);
		if(rectTransform.sizeDelta.x > sz.x)
			rectTransform.sizeDelta = new Vector2(sz.x, Mathf.Floor(sz.x / aspect));
		
	}
	
	public static void ResizeToContainer(this RectTransform rectTransform, Rect containerRect, Image image) {		
		image.SetNativeSize();
		rectTransform.sizeDelta = image.rectTransform.sizeDelta;
		ResizeToContainer(rectTransform, containerRect);
	}
}
