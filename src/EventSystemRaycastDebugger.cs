/*
 * A view model that shows, as bindable text, the GUI objects hit by the first current pointer of
 * the PointerController singleton. Each Update rebuilds the text from up to maxDebugCount hits,
 * numbered from 1. Each hit shows its object name or, in advanced mode, its transform path string.
 * Drag events move the panel by setting ContentPosition, and Awake stores the static instance
 * before hiding the view.
 */
using System;
using System.Linq;
using System.Text;
using UIPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventSystemRaycastDebugger : GUIViewModel {

    public string DebugText {
        get {
            return debugText;
        }
        set {
            debugText = value;
            // Notifies bindings of the new value under the name "DebugText", so bound text
            // refreshes on each set.
            NotifyProperty("DebugText", DebugText);
        }
    }
    
    /// <summary>
    /// Gets or sets the content position.
    /// </summary>
    /// <value>The content position.</value>
    public Vector3 ContentPosition {
        get {
            return contentPosition;
        }
        set {
            contentPosition = value;
            NotifyProperty("ContentPosition", ContentPosition);
        }
    }

    public static EventSystemRaycastDebugger instance;

    /// <summary>
    /// Handles the event pointer drag move.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void EventPointerDragMove(PointerEventData eventData) {
        ContentPosition = UIPro.InteractableElement.ProperPosition(eventData.position);
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake() {
        instance = this;
        base.Awake();
        this.Hide();
    }

    /// <summary>
    /// Caps the listed hits: with 10 hits, only entries 1 to 6 are written.
    /// </summary>
    static int maxDebugCount = 6;
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update() {

        if (Singleton<PointerController>.instance == null) {
            DebugText = "There is no PointerController";
            return;
        }

        // Only the first pointer in currentPointers is inspected; with no pointers or no hit list,
        // the previous text stays shown.
        var lastPointer = Singleton<PointerController>.instance.currentPointers.FirstOrDefault();

        if (lastPointer == null) {
            return;
        }

        if (lastPointer.guiObjectsHit == null) {
            return;
        }

        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < lastPointer.guiObjectsHit.Count && i < maxDebugCount; i++) {
            builder.AppendLine(string.Format("{0}:{1}", i + 1, isAdvanceMode ? lastPointer.guiObjectsHit[i].gameObject.transform.GetStringPath() : lastPointer.guiObjectsHit[i].gameObject.name));
        }

        DebugText = builder.ToString();
    }

    [System.NonSerialized, HideInInspector]
    public bool isAdvanceMode;

    private string debugText;

    private Vector3 contentPosition;
}
