/*
 * Drives a ring-shaped carousel of player-info cards, one card per slot RectTransform, which a
 * horizontal drag turns one slot per step while a longer MatchmakingData list scrolls through the
 * cards. InitializeList snapshots each slot's starting position and scale, spawns the cards and
 * subscribes to pointer events. The pointer handlers feed MoveToTheEnd, which turns drag distance
 * into MoveRight or MoveLeft steps. Update animates each step by lerping slots between snapshot
 * places. UpdateMatchmakingData must supply at least one entry before the first step.
 */
using System.Collections;
using System.Collections.Generic;
using UIPro;
using Foundation.Databinding;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

public class SlotMachineList : MonoBehaviour
{
    public GameObject templatePrefab;
    public RectTransform[] elementsSlots;
    public AnimationCurve movingStartCurve;

    private Dictionary<RectTransform, GUIBuildChoosePlayerPlayerInfo> elementsAndInfo = new Dictionary<RectTransform, GUIBuildChoosePlayerPlayerInfo>();
    private int selectedElementIx;
    private SimpleRectTransform[] elementsSlotsTransformsCache;
    /// <summary>
    /// Steps the ring has turned, kept in 0..N-1 for N slots. Slot i rests at snapshot place i +
    /// transformsCacheHelper, wrapped, and the selected slot is the one at place 0.
    /// </summary>
    private int transformsCacheHelper;
    private List<MatchmakingData> elementsData;
    private int selectedElementDataIx;
    private float dragStartPos;
    private bool isInitList;
    private bool doUpdate;
    /// <summary>
    /// Time left in the running step, counted down from animationTime. Update derives the lerp
    /// progress as 1 - timer/animationTime.
    /// </summary>
    private float timer = 0.5f;
    private bool setLastSiblingDone;
    /// <summary>
    /// Set after the first animated frame and never cleared, so the off/on toggle of slots in
    /// Update runs once per component.
    /// </summary>
    private bool isRefreshDone;
    private bool canMove;
    private IEnumerator moveToTheEndCoroutine;
    private Vector2 mousePosition;
    private bool dragStopped;
    private int rotationDone;
    private int movingDirection; // 1 - right, -1 - left
    /// <summary>
    /// Multiplies the countdown rate and is kept within 0.1..3, so at 3 a step lasts about 0.17 s
    /// instead of 0.5 s.
    /// </summary>
    private float movingSpeed = 1;
    private int cacheElementIx;

    private GUIBuildChoosePlayerMenu buildChoosePlayerMenu;

    /// <summary>
    /// A step fires for every four times this length, i.e. 80 units of horizontal drag in the
    /// coordinates ProperPosition returns.
    /// </summary>
    private const float minDragLength = 20f;
    private const float animationTime = 0.5f;
    private const float animationTimeHalf = 0.25f;
    private const float minMovingSpeed = 0.1f;
    private const float maxMovingSpeed = 3f;
    private const int rotationsForMovingStart = 3;

    public GUIBuildChoosePlayerMenu BuildChoosePlayerMenu
    {
        get { return buildChoosePlayerMenu; }
        set { buildChoosePlayerMenu = value; }
    }

    /// <summary>
    /// Keeps the list itself and refills every slot, with slot i getting entry i wrapped by the
    /// list's length.
    /// </summary>
    public void UpdateMatchmakingData(List<MatchmakingData> obj)
    {
        elementsData = obj;
        UpdateElementsList();
    }

    void Awake()
    {
        InitializeList();
    }

    private void InitializeList()
    {
        if (isInitList)
            return;

        // Taken before any slot moves, this snapshot is the fixed set of places that slots travel
        // between.
        elementsSlotsTransformsCache = new SimpleRectTransform[elementsSlots.Length];
        for (int i = 0; i < elementsSlots.Length; i++)
        {
            elementsSlotsTransformsCache[i] = new SimpleRectTransform
            {
                position = elementsSlots[i].anchoredPosition,
                scale = elementsSlots[i].localScale
            };
        }

        selectedElementIx = 0;
        selectedElementDataIx = selectedElementIx;

        for (int i = 0; i < elementsSlots.Length; i++)
        {
            var newSlotObj = AssetPool.LoadPrefabInstanceForGUI(Singleton<GUIBuild>.instance.AssetList.GetPrefab(templatePrefab.name), AssetType.PlayerInfoPrefab, Vector3.zero, Quaternion.identity, elementsSlots[i]);
            var playerInfoData = new GUIBuildChoosePlayerPlayerInfo(GetProperOrderIx(i), this);
            newSlotObj.GetComponent<BindingContext>().DataInstance = playerInfoData;
            elementsAndInfo[elementsSlots[i]] = playerInfoData;
        }

        Singleton<PointerController>.instance.eventMainPointerDown += EventMainPointerDown;
        Singleton<PointerController>.instance.eventMainPointerDragMove += EventMainPointerDragMove;
        Singleton<PointerController>.instance.eventMainPointerDragStop += EventMainPointerDragStop;

        isInitList = true;
    }

    private void UpdateElementsList()
    {
        for (int i = 0; i < elementsSlots.Length; i++)
        {
            // elementsData must hold at least one entry; GetProperElementDataIx wraps any index
            // into range.
            elementsAndInfo[elementsSlots[i]].UpdateWithNewMatchmakingData(elementsData[GetProperElementDataIx(i)]);
        }
    }

    private void MoveRight()
    {
        if (!isInitList)
            return;

        if (doUpdate)
            return;

        movingDirection = 1;
        MoveInit();
    }

    private void MoveLeft()
    {
        if (!isInitList)
            return;

        if (doUpdate)
            return;

        movingDirection = -1;
        MoveInit();
    }

    /// <summary>
    /// Starts one step and refills the card at place N/2, which wraps around the back of the ring.
    /// E.g. with 6 slots, transformsCacheHelper 0, direction 1, selected data 0 and 10 entries,
    /// slot 3 gets entry (0 - 3) wrapped, which is 7, and slot 2 goes to the back of the draw
    /// order.
    /// </summary>
    private void MoveInit()
    {
        doUpdate = true;
        timer = animationTime;

        cacheElementIx = GetProperElementIx((elementsSlots.Length/2) - transformsCacheHelper);
        elementsSlots[GetProperElementIx((elementsSlots.Length/2) - movingDirection - transformsCacheHelper)].SetAsFirstSibling();
        elementsAndInfo[elementsSlots[cacheElementIx]].UpdateWithNewMatchmakingData(elementsData[GetProperElementDataIx(selectedElementDataIx - movingDirection*(elementsSlots.Length/2))]);

        setLastSiblingDone = false;
    }

    /// <summary>
    /// Returning while the menu is hidden also freezes the countdown, so a running step resumes
    /// where it paused.
    /// </summary>
    void Update()
    {
        if (BuildChoosePlayerMenu != null && !BuildChoosePlayerMenu.IsVisible)
        {
            return;
        }

        if (!doUpdate)
            return;

        for (int i = 0; i < elementsSlots.Length; i++)
        {
            // Each slot moves from its current place to the next place in movingDirection, and its
            // scale follows the same way.
            elementsSlots[i].anchoredPosition = Vector2.Lerp(elementsSlotsTransformsCache[GetProperElementIx(i + transformsCacheHelper)].position, elementsSlotsTransformsCache[GetProperElementIx(i + transformsCacheHelper + movingDirection)].position, 1 - timer/animationTime);
            elementsSlots[i].localScale = Vector2.Lerp(elementsSlotsTransformsCache[GetProperElementIx(i + transformsCacheHelper)].scale, elementsSlotsTransformsCache[GetProperElementIx(i + transformsCacheHelper + movingDirection)].scale, 1 - timer / animationTime);
        }

        // Once per step, at the halfway point, the selection shifts by -movingDirection and the
        // newly selected slot is drawn on top. Cards up to three slots away then get
        // ChangeObjectOrder transitions.
        if (!setLastSiblingDone && timer <= animationTimeHalf)
        {
            selectedElementDataIx = GetProperElementDataIx(selectedElementDataIx - movingDirection);
            selectedElementIx = GetProperElementIx(selectedElementIx - movingDirection);
            elementsSlots[selectedElementIx].SetAsLastSibling();
            elementsAndInfo[elementsSlots[selectedElementIx]].ChangeObjectOrder(GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Second, GUIBuildChoosePlayerPlayerInfo.ObjectOrder.First, 0.2f);
            elementsAndInfo[elementsSlots[GetProperElementIx(selectedElementIx - movingDirection)]].ChangeObjectOrder(GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Third, GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Second, 0.2f);
            elementsAndInfo[elementsSlots[GetProperElementIx(selectedElementIx - (2*movingDirection))]].ChangeObjectOrder(GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Last, GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Third, 0.2f);
            elementsAndInfo[elementsSlots[GetProperElementIx(selectedElementIx + movingDirection)]].ChangeObjectOrder(GUIBuildChoosePlayerPlayerInfo.ObjectOrder.First, GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Second, 0.2f);
            elementsAndInfo[elementsSlots[GetProperElementIx(selectedElementIx + (2*movingDirection))]].ChangeObjectOrder(GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Second, GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Third, 0.2f);
            elementsAndInfo[elementsSlots[GetProperElementIx(selectedElementIx + (3*movingDirection))]].ChangeObjectOrder(GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Third, GUIBuildChoosePlayerPlayerInfo.ObjectOrder.Last, 0.2f);
            setLastSiblingDone = true;
        }

        if (!isRefreshDone)
        {
            foreach (var elementsSlot in elementsSlots)
            {
                elementsSlot.gameObject.SetActive(false); elementsSlot.gameObject.SetActive(true);
            }

            isRefreshDone = true;
        }

        // The lerp above has already run at progress 1 this frame, because the countdown is
        // clamped to 0, so slots land exactly on snapshot places before the turn count advances.
        if (timer <= 0)
        {
            doUpdate = false;
            transformsCacheHelper = GetProperElementIx(transformsCacheHelper + movingDirection);
            movingDirection = 0;
            return;
        }

        timer -= Time.deltaTime*movingSpeed;
        if (timer < 0)
            timer = 0;
    }

    /// <summary>
    /// A press restarts the drag tracker, but only when the EventSystem has no selected object.
    /// Otherwise canMove stays false and the drag events that follow are ignored.
    /// </summary>
    private void EventMainPointerDown(int pointerid, Vector2 screenpos)
    {
        if (BuildChoosePlayerMenu != null && !BuildChoosePlayerMenu.IsVisible)
        {
            return;
        }

        if (moveToTheEndCoroutine != null)
            StopCoroutine(moveToTheEndCoroutine);

        var properScreenPos = UIPro.InteractableElement.ProperPosition(screenpos);

        canMove = !Singleton<PointerController>.instance.EventSystem.currentSelectedGameObject;
        dragStopped = false;

        if (!canMove)
            return;

        dragStartPos = properScreenPos.x;
        mousePosition = properScreenPos;
        rotationDone = 0;

        moveToTheEndCoroutine = MoveToTheEnd();
        StartCoroutine(moveToTheEndCoroutine);
    }

    private void EventMainPointerDragMove(int pointerid, Vector2 screenpos)
    {
        if (BuildChoosePlayerMenu != null && !BuildChoosePlayerMenu.IsVisible)
        {
            return;
        }

        if (!canMove)
            return;

        mousePosition = UIPro.InteractableElement.ProperPosition(screenpos);
    }

    /// <summary>
    /// Ending the drag only stops the outer loop of MoveToTheEnd, so steps still owed for the last
    /// pointer position play out first.
    /// </summary>
    private void EventMainPointerDragStop(int pointerid, Vector2 screenpos)
    {
        if (BuildChoosePlayerMenu != null && !BuildChoosePlayerMenu.IsVisible)
        {
            return;
        }

        if (!canMove)
            return;

        mousePosition = UIPro.InteractableElement.ProperPosition(screenpos);
        dragStopped = true;
    }

    /// <summary>
    /// While the pointer is held, each time it is more than 80 units from dragStartPos, one step
    /// runs toward it, dragStartPos moves 80 closer, and the loop waits for the animation to end.
    /// E.g. a drag of +250 gives three right steps, leaving 10 units.
    /// </summary>
    private IEnumerator MoveToTheEnd()
    {
        while (!dragStopped)
        {
            while (Mathf.Abs(mousePosition.x - dragStartPos) > minDragLength*4)
            {
                MovingSpeedCheck(Mathf.Abs(mousePosition.x - dragStartPos)/(minDragLength*4));

                //right
                if (mousePosition.x > dragStartPos)
                {
                    MoveRight();
                    dragStartPos += (minDragLength * 4);

                    if (dragStartPos > mousePosition.x)
                        yield break;

                    yield return null;
                
                    // Speed is re-read every frame of the step, so dragging further speeds up the
                    // step already running.
                    while (doUpdate)
                    {
                        yield return null;
                        MovingSpeedCheck(Mathf.Abs(mousePosition.x - dragStartPos) / (minDragLength*4));
                    }
                }
                    //left
                else
                {
                    MoveLeft();
                    dragStartPos -= (minDragLength * 4);

                    if (dragStartPos < mousePosition.x)
                        yield break;

                    yield return null;

                    while (doUpdate)
                    {
                        yield return null;
                        MovingSpeedCheck(Mathf.Abs(mousePosition.x - dragStartPos) / (minDragLength*4));
                    }
                }
                rotationDone++;
            }
            yield return null;
        }

    }

    /// <summary>
    /// E.g. a 160-unit drag gives modifier 2, so the curve is read at 2/3, and its value times 3,
    /// clamped to 0.1..3, becomes movingSpeed.
    /// </summary>
    private void MovingSpeedCheck(float modifier)
    {
        movingSpeed = movingStartCurve.Evaluate(modifier / rotationsForMovingStart) * rotationsForMovingStart;
        movingSpeed = movingSpeed < minMovingSpeed ? minMovingSpeed : movingSpeed > maxMovingSpeed ? maxMovingSpeed : movingSpeed;
    }

    /// <summary>
    /// Wraps by one length only, so ix must lie in -N..2N-1; e.g. with 6 slots, 7 gives 1 and -2
    /// gives 4.
    /// </summary>
    private int GetProperElementIx(int ix)
    {
        return ix >= elementsSlots.Length ? ix - elementsSlots.Length : ix < 0 ? elementsSlots.Length + ix : ix;
    }

    /// <summary>
    /// A true modulo for either sign, e.g. -3 with 10 entries gives 7.
    /// </summary>
    private int GetProperElementDataIx(int ix)
    {
        return ((ix % elementsData.Count) + elementsData.Count) % elementsData.Count;
    }

    /// <summary>
    /// E.g. 6 slots give 0, 1, 2, 3, 2, 1 for slots 0 to 5.
    /// </summary>
    private int GetProperOrderIx(int elIx)
    {
        int howIndexIsWork = elementsSlots.Length - elIx;
        return howIndexIsWork < 4 ? howIndexIsWork : elIx;
    }

    /// <summary>
    /// Handlers are removed only while the PointerController instance still exists as a Unity
    /// object.
    /// </summary>
    void OnDestroy()
    {
        if (Singleton<PointerController>.instance)
        {
            Singleton<PointerController>.instance.eventMainPointerDown -= EventMainPointerDown;
            Singleton<PointerController>.instance.eventMainPointerDragMove -= EventMainPointerDragMove;
            Singleton<PointerController>.instance.eventMainPointerDragStop -= EventMainPointerDragStop;
        }
    }

    private class SimpleRectTransform
    {
        public Vector3 position;
        public Vector3 scale;
    }
}
