/*
 * Slides a UI panel between an open position, taken from where it sits at start, and a closed
 * position pushed slideDistance toward its docked edge, and resizes a set of cameras' viewports to
 * leave room for it. Clicks and drags on a handle arrive through EventTrigger entries wired in
 * Start. A click toggles the menu, and a drag moves the panel within the open–closed span; on
 * release, ResetDragging chooses where it snaps. Opening and closing are animated in Update by
 * easing a timer through one of the static interpolators and lerping from wherever the panel was
 * when the animation began. LateUpdate then measures the panel's screen displacement to size the
 * viewports.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlideMenu : MonoBehaviour
{
    [Header("General")]
    public Camera uiCamera;
    public Canvas canvas;
    public Image dragHandle; //if not set, will be looked for on the same object
    /// <summary>
    /// Picks the edge the menu slides toward when closing, and which side of the screen the
    /// adjusted viewports give up.
    /// </summary>
    public MENU_DOCK menuDock;
    private bool menuIsOpen; //hidden because public property below is used instead

    /// <summary>
    /// Distance in the parent's local units between the open and closed positions; ResetDragging
    /// also divides by it to turn a dragged distance into a 0–1 ratio.
    /// </summary>
    public float slideDistance = 98;
    public EASING_TYPE openInterpolation = EASING_TYPE.QuadraticOut;
    public EASING_TYPE closeInterpolation = EASING_TYPE.QuadraticIn;
    public float openAnimationDuration = 0.5f;
    public float closeAnimationDuration = 0.5f;

    /// <summary>
    /// True from BeginDrag to EndDrag; while it is set, pointer clicks on the handle do not toggle
    /// the menu.
    /// </summary>
    private bool isBeingDragged;

    private Vector3 menuPositionClosed;
    private Vector3 menuPositionOpen;
    /// <summary>
    /// Idle except between OpenCloseMenu and the frame the timer reaches the duration; ToggleMenu
    /// and ResetDragging do nothing unless it is Idle.
    /// </summary>
    private ANIMATION_STATE animationInProgress;
    private Vector2 originalPositionScreen; //the screen position of the menu if closed without being scaled, i.e. Screen size
    private float currentScreenWidth; //how much of the screen (in % in X axis) is taken up by the menu
    private float oldScreenWidth; //so we know whether we've already made the update this update cycle/frame
    private float currentSlideTimer;
    /// <summary>
    /// Eased 0–1 progress of the current animation, used as the lerp factor on every axis.
    /// </summary>
    private float currentSliderTimerNormalized;
    /// <summary>
    /// Where the panel stood when the animation began, so a menu released mid-drag animates from
    /// there instead of jumping to an endpoint first.
    /// </summary>
    private Vector3 animationStartLocalPosition;

    /// <summary>
    /// World-space gap between panel and pointer at drag start, with z zeroed, so the grabbed point
    /// stays under the pointer.
    /// </summary>
    private Vector3 dragOffset;
    private RectTransform rectTransform;
    /// <summary>
    /// Box in the parent's local space spanning the open and closed positions; for a Left or Right
    /// dock the y range is a single value, so dragging moves only along x.
    /// </summary>
    private Vector2 dragBoundaryMin;
    private Vector2 dragBoundaryMax;
    private EventTrigger dragHandleEventTrigger;

    [Header("Dragging")]
    public bool draggingEnabled = true;
    [Range(0f, 1f)]
    public float dragThresholdToClose = 0.5f; //as value in percent of menu size the user has to slide in before the menu closes automatically (between back in closed position and open position)
    /// <summary>
    /// Fraction of slideDistance: a release closer than this to the open position animates open.
    /// </summary>
    [Range(0f, 1f)]
    public float dragThresholdToOpen = 0.5f;

    [Header("Viewport")]
    [Tooltip("Which cameras will have their viewport sizes adjusted against the slide menu")]
    public Camera[] viewportAdjustCameras;
    /// <summary>
    /// Pixels added to the remaining screen width before it is turned into a viewport fraction.
    /// </summary>
    public float viewportDistanceOffset;


    public enum MENU_DOCK
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public enum ANIMATION_STATE
    {
        Idle,
        Opening,
        Closing
    }

    /// <summary>
    /// Assigned together with a non-Idle state in OpenCloseMenu, and UpdateAnimation calls it only
    /// when the state is not Idle, so it is never called unassigned.
    /// </summary>
    protected Interpolator interpolator;

	/// <summary>
	/// Returns start plus delta times the eased fraction of duration reached; UpdateAnimation
	/// passes start 0 and delta 1 to get a bare fraction.
	/// </summary>
	public delegate float Interpolator(float time, float start, float delta, float duration);

	public enum EASING_TYPE
    {
        Linear,
        CubicIn,
        CubicOut,
        ExponentialIn,
        ExponentialOut,
        QuadraticIn,
        QuadraticOut
    }

    /// <summary>
    /// Changes only in SetMenuOpen, so it keeps the old state for the whole animation and flips on
    /// its last frame.
    /// </summary>
    public bool MenuIsOpen
    {
        get { return menuIsOpen; }
        private set { menuIsOpen = value; }
    }


    // Start is called before the first frame update
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        SetupHandleEventTriggers();

        var openPosition = rectTransform.localPosition;
        menuPositionOpen = openPosition;
        // Example: docked Left, with slideDistance 98 and an open position of (0, 0, 0), the
        // closed position is (-98, 0, 0).
        menuPositionClosed = openPosition + GetMenuDockDirection() * slideDistance;

        // The menu starts closed, matching MenuIsOpen's default of false.
        rectTransform.localPosition = menuPositionClosed;

        dragBoundaryMin = new Vector2(Mathf.Min(menuPositionOpen.x, menuPositionClosed.x),
            Mathf.Min(menuPositionOpen.y, menuPositionClosed.y));
        dragBoundaryMax = new Vector2(Mathf.Max(menuPositionOpen.x, menuPositionClosed.x),
            Mathf.Max(menuPositionOpen.y, menuPositionClosed.y));

        // Screen point from which AdjustViewports measures the panel's displacement, obtained by
        // projecting the local closed position through uiCamera.
        originalPositionScreen = uiCamera.WorldToScreenPoint(menuPositionClosed);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateAnimation();
    }

    /// <summary>
    /// Runs after this frame's Update, so the viewports follow the position set by the animation
    /// step.
    /// </summary>
    private void LateUpdate()
    {
        AdjustViewports();
    }

    public void OnPointerClickDelegate(PointerEventData data)
    {
        if (!isBeingDragged)
        {
            ToggleMenu();
        }
    }

    public void OnBeginDragDelegate(PointerEventData data)
    {
        isBeingDragged = true;

        // Projected through uiCamera so the offset shares the world units of
        // rectTransform.position.
        Vector3 globalMousePos = uiCamera.ScreenToWorldPoint(data.position);
        dragOffset = new Vector3(this.rectTransform.position.x - globalMousePos.x,
            this.rectTransform.position.y - globalMousePos.y, 0f);


        Debug.Log("GlobalMousePos: " + globalMousePos);
        Debug.Log("PointerPos: " + data.position);
    }

    /// <summary>
    /// Ends the drag and lets ResetDragging snap the panel open or closed from where it was
    /// released.
    /// </summary>
    public void OnEndDragDelegate(PointerEventData data)
    {
        isBeingDragged = false;
        ResetDragging();
    }

    public void OnDragDelegate(PointerEventData data)
    {
        Vector3 globalMousePos = uiCamera.ScreenToWorldPoint(data.position);
        // Adding dragOffset keeps the grab point, and the result is converted to the parent's
        // local space, the space of both the bounds and localPosition.
        var localMousePos = rectTransform.parent.InverseTransformPoint(globalMousePos + dragOffset);

        // Clamping to the drag bounds, in the parent's local space as the bounds are, keeps the
        // menu between open and closed while it follows the pointer; z is left unchanged.
        var x = Mathf.Clamp(localMousePos.x,
            dragBoundaryMin.x,
            dragBoundaryMax.x);
        var y = Mathf.Clamp(localMousePos.y,
            dragBoundaryMin.y,
            dragBoundaryMax.y);
        this.rectTransform.localPosition = new Vector3(x,
            y,
            rectTransform.localPosition.z);
    }

    private void SetupHandleEventTriggers()
    {
        // With dragging disabled nothing is registered, so the handle gets no click-to-toggle
        // either; ToggleMenu and OpenCloseMenu remain callable from code.
        if (draggingEnabled)
        {
            // Falls back to an Image on this object; if there is none, no trigger is wired.
            if (dragHandle == null)
            {
                if (GetComponent<Image>() != null)
                {
                    dragHandle = GetComponent<Image>();
                }
            }

            if (dragHandle != null)
            {
                // An existing EventTrigger is reused, and the four entries are appended to its
                // list.
                if (dragHandle.gameObject.GetComponent<EventTrigger>() == null)
                {
                    dragHandle.gameObject.AddComponent<EventTrigger>();
                }

                dragHandleEventTrigger = dragHandle.gameObject.GetComponent<EventTrigger>();

                //event for pointer click up
                var clickUp = new EventTrigger.Entry();
                clickUp.eventID = EventTriggerType.PointerClick;
                clickUp.callback.AddListener((data) => OnPointerClickDelegate((PointerEventData) data));
                dragHandleEventTrigger.triggers.Add(clickUp);
                
                //event for drag start
                var dragStart = new EventTrigger.Entry();
                dragStart.eventID = EventTriggerType.BeginDrag;
                dragStart.callback.AddListener((data) => OnBeginDragDelegate((PointerEventData) data));
                dragHandleEventTrigger.triggers.Add(dragStart);

                //event for drag end
                var dragEnd = new EventTrigger.Entry();
                dragEnd.eventID = EventTriggerType.EndDrag;
                dragEnd.callback.AddListener((data) => OnEndDragDelegate((PointerEventData) data));
                dragHandleEventTrigger.triggers.Add(dragEnd);

                //event for while dragging
                var drag = new EventTrigger.Entry();
                drag.eventID = EventTriggerType.Drag;
                drag.callback.AddListener((data) => OnDragDelegate((PointerEventData) data));
                dragHandleEventTrigger.triggers.Add(drag);
            }
        }
    }

    /// <summary>
    /// The closed position lies this way from the open one. A value outside the four docks yields
    /// zero, which makes both positions equal.
    /// </summary>
    private Vector3 GetMenuDockDirection()
    {
        switch (menuDock)
        {
            case MENU_DOCK.Left:
                return Vector3.left;
            case MENU_DOCK.Right:
                return Vector3.right;
            case MENU_DOCK.Top:
                return Vector3.up;
            case MENU_DOCK.Bottom:
                return Vector3.down;
            default:
                Debug.LogWarning("No case match! Returning Vector3.zero");
                return Vector3.zero;
        }
    }

    #region Viewport

    public void AdjustViewports()
    {
        var currentDistancePosition = Vector2.Distance(uiCamera.WorldToScreenPoint(transform.localPosition),
            originalPositionScreen);
        // Example: a Screen.width of 1000, a displacement of 200 pixels and an offset of 0 leave
        // 0.8 of the screen for the cameras.
        currentScreenWidth =
            (Screen.width - currentDistancePosition +
             viewportDistanceOffset) / Screen.width;


        // The rect is written only when the fraction changes; oldScreenWidth starts at 0, so the
        // first call normally applies one.
        if (currentScreenWidth != oldScreenWidth)
        {
            //only use horizontal dimensions for now, user can set it to adjust vertical dimension accordingly by using the proper menu setting
            var newRect = new Rect(0, 0, 1, 1);

            // Continuing the 0.8 example, Left gives Rect(0.2, 0, 0.8, 1), the right 80% of the
            // screen, and Bottom gives Rect(0, 0.2, 1, 0.8); Top and Bottom use the width-based
            // fraction as a height.
            switch (menuDock)
            {
                case MENU_DOCK.Left:
                    newRect = new Rect(1 - currentScreenWidth, 0, currentScreenWidth, 1);
                    break;
                case MENU_DOCK.Right:
                    newRect = new Rect(0, 0, currentScreenWidth, 1);
                    break;
                case MENU_DOCK.Top:
                    newRect = new Rect(0, 0, 1, currentScreenWidth);
                    break;
                case MENU_DOCK.Bottom:
                    newRect = new Rect(0, 1 - currentScreenWidth, 1, currentScreenWidth);
                    break;
            }

            //adjust all ui cameras
            foreach (var cam in viewportAdjustCameras)
            {
                cam.rect = newRect;
            }
        }

        oldScreenWidth = currentScreenWidth;
    }

    #endregion


    /** toggle between open and closed state */
    public void ToggleMenu()
    {
        // A request made mid-animation is dropped rather than reversing the motion.
        if (animationInProgress != ANIMATION_STATE.Idle)
            return;

        OpenCloseMenu(!MenuIsOpen);
    }

    /** direct call for open (true) or close (false) the menu */
    public void OpenCloseMenu(bool state)
    {
        // The timer is not reset here; only SetMenuOpen zeroes it, so a call during a running
        // animation continues from the time already elapsed.
        animationStartLocalPosition = this.transform.localPosition;
        animationInProgress = state ? ANIMATION_STATE.Opening : ANIMATION_STATE.Closing;
        interpolator = state ? GetInterpolator(openInterpolation) : GetInterpolator(closeInterpolation);
    }

    private void UpdateAnimation()
    {
        if (animationInProgress != ANIMATION_STATE.Idle)
        {
            currentSlideTimer += Time.deltaTime;
            float currentAnimationDuration = animationInProgress == ANIMATION_STATE.Opening
                ? openAnimationDuration
                : closeAnimationDuration;

            // The clamp keeps the lerp between the start and target positions. Example: with
            // QuadraticOut, a duration of 0.5 and 0.25 s elapsed, the fraction is 0.75, so the
            // panel is three quarters of the way there.
            currentSliderTimerNormalized =
                Mathf.Clamp(interpolator(currentSlideTimer, 0, 1, currentAnimationDuration), 0, 1);
            //we can't use "start" and "delta" because we can't run the animation linear as the toggle button can be moved by the user...
            var newTargetPosition = animationInProgress == ANIMATION_STATE.Opening
                ? menuPositionOpen
                : menuPositionClosed;
            transform.localPosition = new Vector3(
                Mathf.Lerp(animationStartLocalPosition.x, newTargetPosition.x, currentSliderTimerNormalized),
                Mathf.Lerp(animationStartLocalPosition.y, newTargetPosition.y, currentSliderTimerNormalized),
                Mathf.Lerp(animationStartLocalPosition.z, newTargetPosition.z, currentSliderTimerNormalized));

            // The last frame snaps exactly to the target, which covers easings that never reach 1
            // and frames that overshoot the duration; with a duration of 0 the animation finishes
            // on its first frame.
            if (currentSlideTimer >= currentAnimationDuration)
            {
                SetMenuOpen(animationInProgress == ANIMATION_STATE.Opening);
            }
        }
    }

    /** sets the menu state without playing any transition animation, and finishes current animation if still playing while resetting transition variables */
    private void SetMenuOpen(bool state)
    {
        currentSlideTimer = 0;
        currentSliderTimerNormalized = 0;
        MenuIsOpen = state;
        animationInProgress = ANIMATION_STATE.Idle;
        transform.localPosition = state ? menuPositionOpen : menuPositionClosed;
    }

    /** inits the closing process if dragging is finished */
    public void ResetDragging()
    {
        if (animationInProgress != ANIMATION_STATE.Idle)
            return;

        // 0 at the open position and 1 at the closed one. Example: a release 30 units from open
        // with slideDistance 98 gives about 0.31.
        var currentDragPercentageToOpenPos =
            Vector2.Distance(rectTransform.localPosition, menuPositionOpen) / (slideDistance);
        Debug.Log(currentDragPercentageToOpenPos);

        // With the defaults of 0.5 and 0.5, a ratio of 0.31 opens, anything above 0.5 closes, and
        // exactly 0.5 falls through to a toggle. The open test runs first, so it wins when the
        // thresholds overlap.
        if (currentDragPercentageToOpenPos < dragThresholdToOpen)
        {
            OpenCloseMenu(true);
        }
        else if (currentDragPercentageToOpenPos > (1 - dragThresholdToClose))
        {
            OpenCloseMenu(false);
        }
        else
        {
            // Between the thresholds, the outcome depends on MenuIsOpen, which still holds the
            // state from before the drag.
            ToggleMenu();
        }
    }

    /// <summary>
    /// Fetches a given interpolator 
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static Interpolator GetInterpolator(EASING_TYPE type)
    {
        // Values without a case fall back to linear.
        switch (type)
        {
            case EASING_TYPE.Linear:
                return linear;
            case EASING_TYPE.ExponentialIn:
                return expIn;
            case EASING_TYPE.ExponentialOut:
                return expOut;
            case EASING_TYPE.QuadraticIn:
                return quadraticIn;
            case EASING_TYPE.QuadraticOut:
                return quadraticOut;
            case EASING_TYPE.CubicIn:
                return cubicIn;
            case EASING_TYPE.CubicOut:
                return cubicOut;
            default:
                return linear;
        }
    }

    public static float linear(float time, float start, float delta, float duration)
    {
        return delta * (time) / duration + start;
    }

    public static float quadraticIn(float time, float start, float delta, float duration)
    {
        // Normalizes time to a 0–1 fraction of duration; 0.5 gives 0.25 of delta.
        time /= duration;
        return delta * time * time + start;
    }

    public static float quadraticOut(float time, float start, float delta, float duration)
    {
        time /= duration;
        // After normalizing, this equals 1 − (1 − t)²; 0.5 gives 0.75 of delta.
        return -delta * time * (time - 2.0f) + start;
    }

    public static float cubicIn(float time, float start, float delta, float duration)
    {
        time /= duration;
        return delta * time * time * time + start;
    }

    public static float cubicOut(float time, float start, float delta, float duration)
    {
        time /= duration;
        // Shifting to t − 1 makes the curve (t − 1)³ + 1, which rises fast and then flattens; 0.5
        // gives 0.875.
        time--;
        return delta * (time * time * time + 1) + start;
    }


    public static float expIn(float time, float start, float delta, float duration)
    {
        // At time 0 this gives about 0.001 of delta rather than 0, and it reaches exactly 1 at the
        // full duration.
        return delta * Mathf.Pow(2, 10 * (time / duration - 1)) + start;
    }

    public static float expOut(float time, float start, float delta, float duration)
    {
        // At the full duration this gives about 0.999 rather than 1; the final snap in
        // UpdateAnimation covers the gap.
        return delta * (-Mathf.Pow(2, -10 * time / duration) + 1) + start;
    }
}
