/*
 * Moves and resizes six action buttons to match placeholder rect transforms each time this
 * component is enabled, so the same buttons can take a layout set by the placeholders. Each pair
 * is copied only when both the placeholder and the button are assigned. Only localPosition and
 * sizeDelta are copied; anchors, pivot and rotation stay as set on the button.
 */
using UnityEngine;

public class GUIBuildButtonsSet : MonoBehaviour
{
   [Header("Place holders")]
   public RectTransform infoButtonPlaceHolder;
   public RectTransform storageButtonPlaceHolder;
   public RectTransform levelUpButtonPlaceHolder;
   public RectTransform rearmAllButtonPlaceHolder;
   public RectTransform rotateLeftButtonPlaceHolder;
   public RectTransform rotateRightButtonPlaceHolder;
   
   [Header("References")]
   public RectTransform infoButton;
   public RectTransform storageButton;
   public RectTransform levelUpButton;
   public RectTransform rearmAllButton;
   public RectTransform rotateLeftButton;
   public RectTransform rotateRightButton;

   private void OnEnable()
   {
      // Unity's object truth test fails for unassigned or destroyed references, so such pairs are
      // skipped.
      if(infoButtonPlaceHolder && infoButton)
      {
         infoButton.localPosition = infoButtonPlaceHolder.localPosition;
         infoButton.sizeDelta = infoButtonPlaceHolder.sizeDelta;
      }
      
      if(storageButtonPlaceHolder && storageButton)
      {
         storageButton.localPosition = storageButtonPlaceHolder.localPosition;
         storageButton.sizeDelta = storageButtonPlaceHolder.sizeDelta;
      }
      
      if(levelUpButtonPlaceHolder && levelUpButton)
      {
         levelUpButton.localPosition = levelUpButtonPlaceHolder.localPosition;
         levelUpButton.sizeDelta = levelUpButtonPlaceHolder.sizeDelta;
      }
      
      if(rearmAllButtonPlaceHolder && rearmAllButton)
      {
         rearmAllButton.localPosition = rearmAllButtonPlaceHolder.localPosition;
         rearmAllButton.sizeDelta = rearmAllButtonPlaceHolder.sizeDelta;
      }
      
      if(rotateLeftButtonPlaceHolder && rotateLeftButton)
      {
         rotateLeftButton.localPosition = rotateLeftButtonPlaceHolder.localPosition;
         rotateLeftButton.sizeDelta = rotateLeftButtonPlaceHolder.sizeDelta;
      }
      
      if(rotateRightButtonPlaceHolder && rotateRightButton)
      {
         rotateRightButton.localPosition = rotateRightButtonPlaceHolder.localPosition;
         rotateRightButton.sizeDelta = rotateRightButtonPlaceHolder.sizeDelta;
      }
   }
}
