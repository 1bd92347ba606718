/*
 * Drives the tutorial overlay on a canvas: a dark blend image that can block raycasts and
 * spotlight a world object, a focus step that lifts one UI element out of its parent, and three
 * pointers (finger, arrow, circle). Each pointer can be placed at a canvas position, parented to a
 * target RectTransform, or handed to a FollowTransformOnCanvas follower. Awake caches the
 * followers, circle image and original blend color, and Start registers this instance with the
 * TutorialDecorator singleton. FocusOn and FocusOff must alternate, because the lifted element's
 * old parent and proxy live in single fields.
 */
using Foundation.Databinding;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utilities.Tutorial2
{
public class UIDecoratorController : MonoBehaviour
{
    public RawImage backgroundDarkBlend;
    public RectTransform uiRoot;

    public RectTransform finger;
    public RectTransform arrow;
    public RectTransform circle;

    public RectTransform feedGuardianGuideArrow;

    public Transform tutorialUIElementRoot;
    public GUICommonFTUERewardPopup ftueRewardPopup;

    /// <summary>
    /// Set by FocusOn and read by FocusOff to return the focused element. A second FocusOn before
    /// FocusOff overwrites them, so only the latest element can be put back.
    /// </summary>
    private Transform previousParent;
    private Transform current;
    private int tutorialLayerMask;

    /// <summary>
    /// The proxy the focused element's InteractableElementBinder held before FocusOn pointed it at
    /// the old parent; FocusOff writes it back.
    /// </summary>
    private GameObject previousBindingProxy;

    /// <summary>
    /// Handle of the running FollowWorldTarget coroutine; SpotlightWorldOn stops the old one before
    /// starting a new one, so at most one spotlight tracks at a time.
    /// </summary>
    private Coroutine followWorldTarget;

    /// <summary>
    /// The blend's scene color, captured in Awake and reapplied when Blend is asked to be visible;
    /// blendColorInvisible is fully transparent black.
    /// </summary>
    private Color blendColorOrigin;
    private Color blendColorInvisible;
    private FollowTransformOnCanvas fingerFollower;
    private FollowTransformOnCanvas arrowFollower;
    private FollowTransformOnCanvas circleFollower;
    private RectTransform circleImageRectTransform;
    /// <summary>
    /// Sticky flag updated whenever Blend receives a non-null blockRaycastWithHigherPriority. While
    /// it is true, raycastTarget changes only on calls that pass true explicitly.
    /// </summary>
    private bool raycastBlockingWithHigherPriorityFirstBlend = false;

    private GUICirclePointerController circlePointerController;

    private Canvas canvas;

    public void FocusOn(RectTransform guiElement)
    {
        current = guiElement;
        previousParent = guiElement.parent;
        previousBindingProxy = null;
        // Disables any Animator on the element so it stops writing to the transform while the
        // element sits under uiRoot; FocusOff turns it back on.
        Animator moveTween = guiElement.GetComponent<Animator>();
        if (moveTween != null)
        {
            moveTween.enabled = false;
        }

        InteractableElementBinder temp = guiElement.GetComponent<InteractableElementBinder>();
        if (temp != null)
        {
            // The binder's proxy is pointed at the original parent's GameObject before the move.
            // SetParent with true keeps the world position, so the element stays where it was on
            // screen.
            previousBindingProxy = temp.BindingProxy;
            temp.BindingProxy = previousParent.gameObject;
            temp.transform.SetParent(uiRoot, true);
        }
        else
        {
            guiElement.transform.SetParent(uiRoot, true);
        }
    }

    public void FocusOff()
    {
        // With nothing focused, only the fields are cleared. On the binder path, the parent is
        // restored first and then the saved proxy, reversing FocusOn's order.
        if (current != null)
        {
            InteractableElementBinder temp = current.GetComponent<InteractableElementBinder>();
            if (temp != null)
            {
                temp.transform.SetParent(previousParent, true);
                temp.BindingProxy = previousBindingProxy;
            }
            else
            {
                current.transform.SetParent(previousParent, true);
            }


            Animator moveTween = current.GetComponent<Animator>();
            if (moveTween != null)
            {
                moveTween.enabled = true;
            }
        }
        current = null;
        previousParent = null;
    }

    public void Blend(bool gameObjectOn, BlendType blendType = BlendType.RaycastBlock, bool visibility = true, bool blockRaycast = false, bool? blockRaycastWithHigherPriority = null, bool isFocusingOnTarget = false)
    {
        // Raycast state is touched only for RaycastBlock and RaycastBlockAndVisibility. Example:
        // Blend(true, blockRaycast: true, blockRaycastWithHigherPriority: true) sets the flag and
        // makes raycastTarget true. A later SpotlightWorldOn(t, raycastblock: false) passes null,
        // so raycastTarget stays true. SpotlightWorldOff(true) passes false, which clears the flag
        // and sets raycastTarget false.
        if (blendType == BlendType.RaycastBlock || blendType == BlendType.RaycastBlockAndVisibility)
        {
            if (blockRaycastWithHigherPriority != null)
            {
                raycastBlockingWithHigherPriorityFirstBlend = blockRaycastWithHigherPriority.Value;
            }
            if (raycastBlockingWithHigherPriorityFirstBlend)
            {
                if (blockRaycastWithHigherPriority != null && blockRaycastWithHigherPriority.Value)
                {
                    backgroundDarkBlend.raycastTarget = blockRaycast;
                }
            }
            else
            {
                backgroundDarkBlend.raycastTarget = blockRaycast;
            }
        }

        backgroundDarkBlend.gameObject.SetActive(gameObjectOn);

        // Turning the blend off stops the spotlight coroutine. Visibility is applied only when
        // turning on, choosing the captured color or transparent black.
        if (gameObjectOn == false)
        {
            if (followWorldTarget != null)
            {
                StopCoroutine(followWorldTarget);
            }
        }
        else
        {
            backgroundDarkBlend.color = visibility ? blendColorOrigin : blendColorInvisible;
        }

        // A call that is not focusing on a target replaces the tracking UV rect with a fixed one,
        // so a previous spotlight's offset does not linger.
        if (isFocusingOnTarget == false)
        {
            backgroundDarkBlend.uvRect = new Rect(1, 1, 1, 1);
        }
    }

    public void SpotlightWorldOn(Transform trans, Vector3 offset = default(Vector3), float scale = 1, bool raycastblock = false)
    {
        if (followWorldTarget != null)
        {
            StopCoroutine(followWorldTarget);
        }

        // StartCoroutine runs FollowWorldTarget up to its first yield at once, so uvRect is
        // already set when Blend runs. Passing isFocusingOnTarget: true keeps Blend from
        // overwriting it.
        followWorldTarget = StartCoroutine(FollowWorldTarget(trans, offset, scale));

        Blend(true, BlendType.RaycastBlockAndVisibility, blockRaycast: raycastblock, isFocusingOnTarget: true);
    }

    public void SpotlightWorldOff(bool blendTotalDisable = false)
    {
        if (followWorldTarget != null)
        {
            StopCoroutine(followWorldTarget);
        }

        // The total-disable path passes false for higher priority, which clears the sticky flag
        // and forces raycastTarget off. The default path passes null, so a flag set earlier leaves
        // raycastTarget unchanged.
        if (blendTotalDisable)
        {
            Blend(false, BlendType.RaycastBlockAndVisibility, false, false, false);
        }
        else
        {
            Blend(false, BlendType.RaycastBlock);
        }
    }


    #region GUIPointer
    public void AttachGUIPointer(GUIPointer guiPointer)
    {
        // Dispatches on pointer type, then on attach type. Simple uses Position, AtTarget parents
        // the pointer to Target, and Follower hands TargetToFollow and Offset to that pointer's
        // follower component. Unknown values are only logged.
        switch (guiPointer.Type)
        {
            case GUIPointerType.Circle:
                switch (guiPointer.AttachType)
                {
                    case GUIPointerAttachType.Simple:
                        AttachCircle(guiPointer.Position, guiPointer.Scale);
                        break;
                    case GUIPointerAttachType.AtTarget:
                        AttachCircle(guiPointer.Target, guiPointer.Scale);
                        break;
                    case GUIPointerAttachType.Follower:
                        AttachCircleFollower(guiPointer.TargetToFollow, guiPointer.Offset, guiPointer.Scale);
                        break;
                    default:
                        Debug.Log("Unknown GUIPointerAttachType: " + guiPointer.AttachType);
                        break;
                }
                break;

            case GUIPointerType.Finger:
                switch (guiPointer.AttachType)
                {
                    case GUIPointerAttachType.Simple:
                        AttachFinger(guiPointer.Position, guiPointer.FingerDirection);
                        break;
                    case GUIPointerAttachType.AtTarget:
                        AttachFinger(guiPointer.Target, guiPointer.FingerDirection, guiPointer.Offset);
                        break;
                    case GUIPointerAttachType.Follower:
                        AttachFingerFollower(guiPointer.TargetToFollow, guiPointer.FingerDirection, guiPointer.Offset);
                        break;
                    default:
                        Debug.Log("Unknown GUIPointerAttachType: " + guiPointer.AttachType);
                        break;
                }
                break;

            case GUIPointerType.Arrow:
                switch (guiPointer.AttachType)
                {
                    case GUIPointerAttachType.Simple:
                        AttachArrow(guiPointer.Position, guiPointer.GUIArrowDetails);
                        break;
                    case GUIPointerAttachType.AtTarget:
                        AttachArrow(guiPointer.Target, guiPointer.GUIArrowDetails);
                        break;
                    case GUIPointerAttachType.Follower:
                        AttachArrowFollower(guiPointer.TargetToFollow, guiPointer.GUIArrowDetails, guiPointer.Offset);
                        break;
                    default:
                        Debug.Log("Unknown GUIPointerAttachType: " + guiPointer.AttachType);
                        break;
                }
                break;
            default:
                Debug.Log("Unknown GUIPointerType: " + guiPointer.Type);
                break;
        }
    }

    public void ShowGuardianFeedArrow(Vector3 position)
    {
        feedGuardianGuideArrow.gameObject.SetActive(true);
        // anchoredPosition takes the canvas.WorldToCanvas result for the given world position,
        // called with a null camera argument.
        feedGuardianGuideArrow.anchoredPosition = canvas.WorldToCanvas(position, null);
    }

    public void HideGuardianFeedArrow()
    {
        feedGuardianGuideArrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counterpart of AttachGUIPointer for each type. A detach moves the pointer back under
    /// tutorialUIElementRoot, disables its follower and hides it.
    /// </summary>
    public void DettachPointer(GUIPointerType guiPointerType)
    {
        switch (guiPointerType)
        {
            case GUIPointerType.Circle:
                DettachCircle();
                break;
            case GUIPointerType.Finger:
                DettachFinger();
                break;
            case GUIPointerType.Arrow:
                DettachArrow();
                break;
            default:
                Debug.Log("Unknown GUIPointerType: " + guiPointerType);
                break;
        }
    }
    #endregion



    #region private methods
    private void Awake()
    {
        canvas = GetComponent<Canvas>();

        blendColorOrigin = backgroundDarkBlend.color;
        blendColorInvisible = new Color(0, 0, 0, 0);

        // LayerMask.NameToLayer returns -1 when no layer has that name.
        tutorialLayerMask = LayerMask.NameToLayer("TutorialLayer");

        this.fingerFollower = this.finger.GetComponent<FollowTransformOnCanvas>();
        this.arrowFollower = this.arrow.GetComponent<FollowTransformOnCanvas>();
        this.circleFollower = this.circle.GetComponent<FollowTransformOnCanvas>();
        // includeInactive true finds the circle's ProImage even while the circle is hidden; the
        // circle Attach methods resize this RectTransform.
        this.circleImageRectTransform = this.circle.GetComponentInChildren<ProImage>(true).GetComponent<RectTransform>();
        this.circlePointerController = this.circle.GetComponent<GUICirclePointerController>();
    }

    private void Start()
    {
        // Start runs after Awake on every object loaded with the scene, so the followers and
        // colors above are cached before the decorator can call in.
        PersistentSingleton<TutorialDecorator>.instance.SetUIDecoratorController(this);
    }

    private System.Collections.IEnumerator FollowWorldTarget(Transform trans, Vector3 unitOffset = default(Vector3), float scale = 1)
    {
        Vector3 newUnitOffset = unitOffset;
        // The loop ends when the target is destroyed or the CameraController or its camera is
        // gone. The last uvRect then stays until Blend resets it.
        while (trans != null && DestroyableSingleton<CameraController>.instance != null && DestroyableSingleton<CameraController>.instance.Cam != null)
        {
            Vector3 viewpos = DestroyableSingleton<CameraController>.instance.Cam.WorldToViewportPoint(trans.position + newUnitOffset);
            // For an image-space fraction u, the sampled texture coordinate is (0.5 - vx*s) + s*u,
            // which equals 0.5 when u equals the target's viewport x, so the texture's center
            // follows the target. Example: viewport (0.25, 0.5) with scale 2 gives Rect(0, -0.5,
            // 2, 2).
            backgroundDarkBlend.uvRect = new Rect(0.5f - viewpos.x * scale, 0.5f - viewpos.y * scale, scale, scale);
            yield return null;
        }
    }

    private void SetArrowDirections(GUIArrowDetails arrowTransformDetails = null)
    {
        // A null argument falls back to GUIArrowDetails.defaultArrow, so callers may omit arrow
        // details.
        if (arrowTransformDetails == null)
            arrowTransformDetails = GUIArrowDetails.defaultArrow;

        // directionY sets the horizontal mirror. From the left, Down or Left give +1 and Up or
        // Right give -1; from the right the signs swap. Any other combination leaves it 0, which
        // makes the x scale 0.
        int directionY = 0;
        switch (arrowTransformDetails.originDirection)
        {
            case GUIArrowDetails.OriginDirection.FromLeft:
                switch (arrowTransformDetails.direction)
                {
                    case GUIArrowDetails.Direction.Down:
                    case GUIArrowDetails.Direction.Left:
                        directionY = 1;
                        break;
                    case GUIArrowDetails.Direction.Up:
                    case GUIArrowDetails.Direction.Right:
                        directionY = -1;
                        break;
                    default:
                        break;
                }
                break;

            case GUIArrowDetails.OriginDirection.FromRight:
                switch (arrowTransformDetails.direction)
                {
                    case GUIArrowDetails.Direction.Down:
                    case GUIArrowDetails.Direction.Left:
                        directionY = -1;
                        break;
                    case GUIArrowDetails.Direction.Up:
                    case GUIArrowDetails.Direction.Right:
                        directionY = 1;
                        break;
                    default:
                        break;
                }
                break;

            default:
                break;
        }

        // Abs keeps the scene's x scale magnitude and applies only the sign. Example: FromRight
        // with Up gives directionY 1, a positive x scale, then a 180 degree rotation.
        arrow.localScale = new Vector3(directionY * Mathf.Abs(arrow.localScale.x), arrow.localScale.y, arrow.localScale.z);
        switch (arrowTransformDetails.direction)
        {
            case GUIArrowDetails.Direction.Down:
                arrow.localRotation = Quaternion.Euler(0, 0, 0);
                break;

            case GUIArrowDetails.Direction.Up:
                arrow.localRotation = Quaternion.Euler(0, 0, 180);
                break;

            case GUIArrowDetails.Direction.Right:
                arrow.localRotation = Quaternion.Euler(0, 0, 90);
                break;

            case GUIArrowDetails.Direction.Left:
                arrow.localRotation = Quaternion.Euler(0, 0, 270);
                break;

            default:
                break;
        }
    }
    #endregion

    #region GUIPointer methods
    private void AttachFinger(Vector2 position, FingerDirection fingerDirection)
    {
        finger.gameObject.SetActive(true);

        // Rotation follows the direction (Down 0, Up 180, Right 90, Left 270 degrees), and Left
        // also mirrors x with scale -1. The other finger Attach methods repeat the same table.
        switch (fingerDirection)
        {
            case FingerDirection.Down:
                finger.localRotation = Quaternion.Euler(0, 0, 0);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            case FingerDirection.Up:
                finger.localRotation = Quaternion.Euler(0, 0, 180);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            case FingerDirection.Left:
                finger.localRotation = Quaternion.Euler(0, 0, 270);
                finger.localScale = new Vector3(-1, 1, 1);
                break;
            case FingerDirection.Right:
                finger.localRotation = Quaternion.Euler(0, 0, 90);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            default:
                break;

        }

        // The position is in the finger's current parent space; this overload does not reparent,
        // so a finger left under a target by an AtTarget attach is placed relative to it.
        finger.anchoredPosition = position;
    }

    private void AttachFinger(RectTransform target, FingerDirection fingerDirection, Vector2 offset)
    {
        finger.gameObject.SetActive(true);

        // The finger stays under target until DettachFinger moves it back to
        // tutorialUIElementRoot.
        finger.SetParent(target);
        Vector2 origin = offset;
        switch (fingerDirection)
        {
            case FingerDirection.Down:
                finger.localRotation = Quaternion.Euler(0, 0, 0);
                // Places the finger half the target's height or width from its pivot on the
                // matching side, plus offset. Example: sizeDelta (200, 80), Down, offset (0, 10)
                // gives (0, 50); Up gives (0, -30).
                finger.anchoredPosition = new Vector2(origin.x, target.sizeDelta.y / 2 + origin.y);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            case FingerDirection.Up:
                finger.localRotation = Quaternion.Euler(0, 0, 180);
                finger.anchoredPosition = new Vector2(origin.x, -target.sizeDelta.y / 2 + origin.y);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            case FingerDirection.Left:
                finger.localRotation = Quaternion.Euler(0, 0, 270);
                finger.anchoredPosition = new Vector2(target.sizeDelta.x / 2 + origin.x, origin.y);
                finger.localScale = new Vector3(-1, 1, 1);
                break;
            case FingerDirection.Right:
                finger.localRotation = Quaternion.Euler(0, 0, 90);
                finger.anchoredPosition = new Vector2(-target.sizeDelta.x / 2 + origin.x, origin.y);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            default:
                break;

        }
    }

    private void AttachFingerFollower(Transform targetToFollow, FingerDirection fingerDirection, Vector3 offset)
    {
        finger.gameObject.SetActive(true);

        // Placement is left to the follower component, which receives the target and offset; this
        // method only sets rotation and scale.
        fingerFollower.enabled = true;
        fingerFollower.target = targetToFollow;
        fingerFollower.offset = offset;

        switch (fingerDirection)
        {
            case FingerDirection.Down:
                finger.localRotation = Quaternion.Euler(0, 0, 0);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            case FingerDirection.Up:
                finger.localRotation = Quaternion.Euler(0, 0, 180);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            case FingerDirection.Left:
                finger.localRotation = Quaternion.Euler(0, 0, 270);
                finger.localScale = new Vector3(-1, 1, 1);
                break;
            case FingerDirection.Right:
                finger.localRotation = Quaternion.Euler(0, 0, 90);
                finger.localScale = new Vector3(1, 1, 1);
                break;
            default:
                break;

        }
    }

    private void DettachFinger()
    {
        if (finger != null)
        {
            // Rotation and scale are left as they are, and every finger Attach sets them again for
            // a known direction.
            finger.transform.SetParent(tutorialUIElementRoot);
            fingerFollower.enabled = false;
            finger.gameObject.SetActive(false);
        }
    }

    private void AttachArrow(Vector2 position, GUIArrowDetails guiArrowDetails)
    {
        arrow.gameObject.SetActive(true);

        arrow.anchoredPosition = position;

        SetArrowDirections(guiArrowDetails);
    }

    private void AttachArrow(RectTransform target, GUIArrowDetails guiArrowDetails)
    {
        arrow.gameObject.SetActive(true);
        arrow.SetParent(target);

        // Puts the arrow half the target's height above its pivot, e.g. a sizeDelta y of 80 gives
        // (0, 40).
        arrow.anchoredPosition = new Vector2(0, target.sizeDelta.y / 2);

        SetArrowDirections(guiArrowDetails);
    }

    private void AttachArrowFollower(Transform targetToFollow, GUIArrowDetails guiArrowDetails, Vector3 offset)
    {
        arrow.gameObject.SetActive(true);

        arrowFollower.enabled = true;
        arrowFollower.target = targetToFollow;
        arrowFollower.offset = offset;

        SetArrowDirections(guiArrowDetails);
    }

    private void DettachArrow()
    {
        if (finger != null)
        {
            arrow.transform.SetParent(tutorialUIElementRoot);
            arrowFollower.enabled = false;
            arrow.gameObject.SetActive(false);
        }
    }

    private void AttachCircle(Vector2 position, Vector2 scale)
    {
        circle.gameObject.SetActive(true);

        circle.anchoredPosition = position;
        circle.localScale = scale;
        // The position and follower attaches use a fixed 100 by 100 image; AtTarget sizes the
        // image to the target instead.
        circleImageRectTransform.sizeDelta = new Vector2(100f, 100f);
    }

    private void AttachCircle(RectTransform target, Vector2 scale)
    {
        circle.gameObject.SetActive(true);

        circle.SetParent(target);
        circle.anchoredPosition = Vector2.zero;
        circle.localScale = scale;

        // Uses the larger side for a square image. Example: sizeDelta (200, 80) gives 200 by 200
        // before circle.localScale is applied.
        float targetMaxSize = Mathf.Max(target.sizeDelta.x, target.sizeDelta.y);
        circleImageRectTransform.sizeDelta = new Vector2(targetMaxSize, targetMaxSize);
    }

    private void AttachCircleFollower(Transform targetToFollow, Vector3 offset, Vector2 scale)
    {
        circle.gameObject.SetActive(true);

        circleFollower.enabled = true;
        circleFollower.target = targetToFollow;
        circleFollower.offset = offset;
        circle.localScale = scale;
        circleImageRectTransform.sizeDelta = new Vector2(100f, 100f);
        // The target's current world position also goes to GUICirclePointerController once, at
        // attach time.
        circlePointerController.SetWorldPosition(targetToFollow.position);
    }

    private void DettachCircle()
    {
        if (circle != null)
        {
            circle.transform.SetParent(tutorialUIElementRoot);
            circleFollower.enabled = false;
            circle.gameObject.SetActive(false);
            // Unlike the finger and arrow, the circle's scale and image size are reset to defaults
            // on detach.
            circle.localScale = new Vector2(1, 1);
            circleImageRectTransform.sizeDelta = new Vector2(100f, 100f);
        }
    }
    #endregion GUIPointer methods
}
}
