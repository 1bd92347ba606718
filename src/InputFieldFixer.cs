/*
 * When its object is selected, moves the InputField's caret child to the local position of the
 * first child Text and sets the caret pivot to (0.5, 0.4).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldFixer : MonoBehaviour, ISelectHandler
{
    public void OnSelect(BaseEventData eventData)
    {
        InputField inputField = gameObject.GetComponent<InputField>();
        if(inputField != null)
        {
            Text childTextComponent = inputField.GetComponentInChildren<Text>();
            RectTransform childText = childTextComponent != null ? childTextComponent.GetComponent<RectTransform>() : null;
            // Transform.Find without a slash searches only direct children for this object's name
            // plus " Input Caret". If the caret or the Text is missing, nothing changes.
            Transform caretTransform = this.transform.Find(gameObject.name + " Input Caret");
            RectTransform carretRect = caretTransform != null ? caretTransform.GetComponent<RectTransform>() : null;
            if(carretRect != null && childText != null)
            {
                carretRect.localPosition = childText.localPosition;
                carretRect.pivot = new Vector2(0.5f, 0.4f);
            }
        }
    }
}
