/*
 * Moves one TextMeshPro count between its home container and a target such as a skin's number
 * root, showing it only while attached. SetNumber stores the value and refreshes the text even
 * while detached, so a later attach shows it.
 */
using ZenleRix;
using TMPro;
using UnityEngine;

public class ChestUI3DNumberCollection : MonoBehaviour
{
    public Transform textNumberContainer;

    private bool isAttached;
    private TextMeshPro textNumber;
    private int currentNumber = -1;

    /// <summary>
    /// Ignored when already attached or when no text was found; resets locals, then sets a world
    /// tilt of 20 degrees about X.
    /// </summary>
    public void AttachNumber(Transform target)
    {
        if (isAttached)
        {
            return;
        }

        if (textNumber)
        {
            textNumber.transform.SetParent(target);
            textNumber.transform.ResetLocals();
            textNumber.transform.rotation = Quaternion.Euler(20, 0, 0);
            textNumber.gameObject.SetActive(true);
            isAttached = true;
            UpdateDisplayedText();
        }
    }

    /// <summary>
    /// Reverses AttachNumber, hides the text and resets the stored number to -1.
    /// </summary>
    public void DettachNumber()
    {
        if (!isAttached)
        {
            return;
        }

        if (textNumber)
        {
            textNumber.transform.SetParent(textNumberContainer);
            textNumber.transform.ResetLocals();
            textNumber.transform.rotation = Quaternion.Euler(20, 0, 0);
            textNumber.gameObject.SetActive(false);
            isAttached = false;
            currentNumber = -1;
        }
    }

    public void SetNumber(int number)
    {
        currentNumber = number;
        UpdateDisplayedText();
    }

    private void Awake()
    {
        // Takes the first TextMeshPro found under the container.
        textNumber = textNumberContainer.GetComponentInChildren<TextMeshPro>();

        if (!isAttached)
        {
            textNumber.gameObject.SetActive(false);
        }
    }

    private void UpdateDisplayedText()
    {
        if (textNumber)
        {
            textNumber.text = currentNumber.ToString();
        }
    }
}
