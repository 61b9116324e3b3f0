/*
 * Drives the started app through text commands (button handlers, simulated frames, mouse, touch,
 * axes, clicks and drags) sent with Run, then checks which objects are shown, button colours and
 * interactability, and the camera's transform. Every test begins from the fresh scene the AppTest
 * constructor starts. Run clears the captured console before each batch, so a returned string
 * holds only that batch's prints. The mobile test starts the scene a second time after switching
 * the platform. Many tests run "frames 60" right after entering freeplay so that the camera has
 * settled before any input arrives.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AppTests : AppTest
{
    /// <summary>
    /// The two AR buttons are always checked together. On the desktop path both are disabled and
    /// faded to alpha 0.15. On the mobile path both are enabled and opaque.
    /// </summary>
    static readonly string[] ArButtons = { "ARButton", "ARButtonActive" };

    [Fact]
    public void StartUpShowsTheMainMenuOnTheDesktopPath()
    {
        Assert.True(Shown("MainMenu") && Shown("CommonUI") && Shown("Labels"));
        // At start-up only the main menu, the common UI and the labels are visible. The freeplay
        // menus, the popups and the dock indicator all start hidden.
        Assert.False(Shown("SideMenu") || Shown("SubMenu") || Shown("Popups") || Shown("DockViewportIndicator"));
        foreach (var button in ArButtons)
        {
            Assert.False(Get<Button>(button).interactable);
            // The third argument rounds both values to 3 decimal places before comparing them, so
            // small float drift still passes.
            Assert.Equal(0.15f, Get<Image>(button).color.a, 3);
            Assert.Equal(0.15f, Get<Text>($"UI/SideMenu/{button}/Text").color.a, 3);
        }
        Assert.False(Shown("Weblink1") || Shown("Weblink2"));
        // The selected popup tab is drawn highlighted and cannot be pressed again, and its
        // Overview page is the one shown.
        Assert.True(Highlighted("PopupButton1"));
        Assert.False(Get<Button>("PopupButton1").interactable);
        Assert.True(Shown("PopupContent1") && Shown("UI/Popups/PopupContent1/Overview"));
    }

    [Fact]
    public void OnAMobileDeviceTheArButtonsWeblinksAndMobileTutorialsAreOn()
    {
        Application.platform = RuntimePlatform.Android;
        // Restoring the platform in finally is needed because Dispose does not reset it. Without
        // it, every later test would start on the mobile path.
        try { Scene.Start(); } finally { Application.platform = RuntimePlatform.LinuxPlayer; }
        foreach (var button in ArButtons)
        {
            Assert.True(Get<Button>(button).interactable);
            Assert.Equal(1f, Get<Image>(button).color.a, 3);
        }
        Assert.True(Shown("Weblink1") && Shown("Weblink2"));
        Run("GameController.ButtonFreeplay");
        Assert.True(Shown("ControlsTutorialMobile"));
        Assert.False(Shown("ControlsTutorialPC"));
        // This is the same pan input that moves the camera to x between -5 and -3 on the desktop
        // path. Here the camera stays at x 0, so the PanPC route has no effect on mobile.
        Run("frames 60", "press PanPC", "mouse 960 540 1", "frames 1", "mouse 1000 540 1", "axis Mouse X 0.01", "frames 10");
        Assert.Equal(0, Camera.position.x, 3);
    }

    [Fact]
    public void ModesSwitchBetweenFreeplayTutorialAndMainMenu()
    {
        Run("GameController.ButtonFreeplay");
        // Entering freeplay swaps the main menu for the side menu and sub menu and shows the PC
        // controls tutorial. The freeplay button is replaced by its active variant.
        Assert.True(Shown("SideMenu") && Shown("SubMenu") && Shown("ControlsTutorialPC") && Shown("FreePlayButtonActive"));
        Assert.False(Shown("MainMenu") || Shown("FreePlayButton"));

        Run("GameController.ButtonTutorial");
        Assert.True(Shown("TutorialPC") && Shown("CloseTutorialButton"));
        Assert.False(Shown("TutorialButton"));

        // Returning to the main menu also closes an open tutorial and brings back the
        // TutorialButton that the tutorial had hidden.
        Run("GameController.ButtonMainMenu");
        Assert.True(Shown("MainMenu") && Shown("TutorialButton"));
        Assert.False(Shown("SideMenu") || Shown("TutorialPC") || Shown("CloseTutorialButton"));
    }

    [Fact]
    public void DraggingTheMouseOrbitsAndResetCameraEasesBack()
    {
        // The third mouse number is the held button, 0 here. The drag runs 600 px to the right in
        // two steps.
        Run("GameController.ButtonFreeplay", "frames 60", "mouse 960 540 0", "frames 1");
        Run("mouse 1260 540 0", "frames 1", "mouse 1560 540 0", "frames 1", "frames 30");
        // The 30 extra frames let the orbit ease out. Yaw ends between 5 and 90 degrees while the
        // distance stays at 10, so dragging rotates the camera but does not zoom it.
        Assert.InRange(Camera.eulerAngles.y, 5, 90);
        Assert.Equal(10, Vector3.Distance(Camera.position, Vector3.zero), 1);
        Assert.True(Shown("DockResetButton"));

        // Sending the mouse with no button releases the drag first. Over 120 frames the reset
        // eases the camera back to a pitch of 20 and a yaw of 0, and the reset button hides again.
        Run("mouse 1560 540", "GameController.ResetCamera", "frames 120");
        Assert.Equal(new Vector3(20, 0, 0), Camera.eulerAngles, new Near(0.1f));
        Assert.False(Shown("DockResetButton"));
    }

    [Fact]
    public void PitchStaysWithinTheViewpointsRange()
    {
        Run("GameController.ButtonFreeplay", "frames 60", "mouse 960 0 0", "frames 1");
        // The drag keeps going down to y 2000 in 500 px steps, well past any limit. Pitch still
        // settles at 0 degrees from its starting 20.
        for (int y = 500; y <= 2000; y += 500) Run($"mouse 960 {y} 0", "frames 1");
        Run("frames 60");
        Assert.Equal(0, Camera.eulerAngles.x, 1);
    }

    [Fact]
    public void PanningMovesTheCameraSidewaysAndShowsTheResetButton()
    {
        Run("GameController.ButtonFreeplay", "frames 60", "press PanPC", "mouse 960 540 1", "frames 1");
        // The Mouse X axis is fed only for 10 frames and then zeroed, so the 30 frames after that
        // show where the pan comes to rest.
        Run("mouse 1000 540 1", "axis Mouse X 0.01", "frames 10", "axis Mouse X 0", "frames 30");
        Assert.InRange(Camera.position.x, -5, -3);
        Assert.True(Shown("DockResetButton"));
    }

    [Fact]
    public void ZoomStaysWithinTheZoomRange()
    {
        // Holding the scroll wheel in for 60 frames bottoms out at distance 2. Holding it out for
        // 120 frames reaches 20, so the zoom range here is 2 to 20.
        Run("GameController.ButtonFreeplay", "frames 60", "axis Mouse ScrollWheel 1", "frames 60");
        Assert.Equal(2, Vector3.Distance(Camera.position, Vector3.zero), 1);
        Run("axis Mouse ScrollWheel -1", "frames 120");
        Assert.Equal(20, Vector3.Distance(Camera.position, Vector3.zero), 1);
        // With the scroll wheel at 0, the separate Zoom axis still moves the camera in from the 20
        // limit.
        Run("axis Mouse ScrollWheel 0", "axis Zoom 1", "frames 10");
        Assert.True(Vector3.Distance(Camera.position, Vector3.zero) < 20);
    }

    [Fact]
    public void IncrementZoomAboveAHalfZoomsIn()
    {
        Run("GameController.ButtonFreeplay", "frames 60");
        // From the settled distance of 10, IncrementZoom 1 gives 9.333333, which is two thirds of
        // a unit closer. Removing "\r" makes the expected text match on every platform's line
        // endings.
        Assert.Equal("9.333333\n", Run("OrbitCameraController.IncrementZoom 1", "OrbitCameraController.GetZoom").Replace("\r", ""));
    }

    [Fact]
    public void TouchesRotatePinchAndPan()
    {
        // "x,y" puts a finger down, "x,y,dx,dy,Moved" moves it by the given delta, and a bare
        // "touch" lifts every finger. One finger moving 40 px right yaws the camera.
        Run("GameController.ButtonFreeplay", "frames 60", "touch 960,540", "frames 1", "touch 1000,540,40,0,Moved", "frames 10", "touch", "frames 30");
        Assert.InRange(Camera.eulerAngles.y, 10, 90);

        float distance = Vector3.Distance(Camera.position, Vector3.zero);
        // Two fingers spreading 20 px apart each pinch the camera in by more than half a unit.
        Run("touch 900,540 1100,540", "frames 1", "touch 880,540,-20,0,Moved 1120,540,20,0,Moved", "frames 30", "touch", "frames 30");
        Assert.True(Vector3.Distance(Camera.position, Vector3.zero) < distance - 0.5f);

        var before = Camera.position;
        // With three fingers down and one of them moving 50 px, the camera pans more than one unit
        // instead of rotating or pinching.
        Run("touch 900,540 1000,540 1100,540", "frames 1", "touch 950,540,50,0,Moved 1000,540 1100,540", "frames 1", "touch", "frames 30");
        Assert.True(Vector3.Distance(Camera.position, before) > 1);
    }

    [Fact]
    public void ShownDockButtonsStack200Apart()
    {
        // Selecting a viewport shows the indicator and zooming shows the reset button. The reset
        // button sits at y 0 and the indicator stacks 200 above it.
        Run("GameController.ButtonFreeplay", "GameController.SetViewport 1", "frames 1", "axis Zoom 1", "frames 2");
        Assert.True(Shown("DockResetButton") && Shown("DockViewportIndicator"));
        Assert.Equal(0, Find("DockResetButton").transform.localPosition.y);
        Assert.Equal(200, Find("DockViewportIndicator").transform.localPosition.y);
    }

    [Fact]
    public void SetViewportTakesThePointsSettingsAndEasesTheTargetThere()
    {
        Run("GameController.ButtonFreeplay", "GameController.SetViewport 1", "frames 1");
        // Viewport 1 highlights SubMenuButton2, so buttons are numbered one higher than viewport
        // indices, and only that button is highlighted.
        Assert.True(Highlighted("SubMenuButton2"));
        Assert.All(new[] { 1, 3, 4, 5 }, i => Assert.False(Highlighted("SubMenuButton" + i)));
        var orbit = Get<OrbitCameraController>("FreeplayCamera");
        var dps = Get<CameraPoint>("DPSViewPoint");
        // The viewport's zoom limits, minimum rotation and pan flag are copied onto the orbit
        // controller as soon as the viewport is set.
        Assert.Equal((dps.zoomDistanceMin, dps.zoomDistanceMax, dps.rotationRangeMin, dps.panEnabled), (orbit.zoomDistanceMin, orbit.zoomDistanceMax, orbit.rotationRangeMin, orbit.panEnabled));
        var target = Find("OrbitCameraTarget").transform;
        // After one frame the target has left the origin but not yet reached the point. This shows
        // it eases there rather than jumping, and it arrives within 120 frames.
        Assert.True(target.position != Vector3.zero && target.position != dps.transform.position);
        Assert.True(Shown("DockViewportIndicator"));
        Run("frames 120");
        Assert.True(target.position == dps.transform.position);

        // The extra 31 frames let the sub menu finish sliding open. Setting viewport 4 then hides
        // the indicator and closes the menu.
        Run("GameController.OpenCloseSubMenu true", "frames 31", "GameController.SetViewport 4", "frames 31");
        Assert.False(Shown("DockViewportIndicator") || Get<SlideMenu>("SubMenu").MenuIsOpen);
    }

    [Fact]
    public void AnUnknownViewportWarnsAndKeepsTheEarlierPoint()
    {
        Run("GameController.ButtonFreeplay", "GameController.SetViewport 1", "frames 120");
        // Viewport 7 prints a warning and changes nothing. The zoom maximum stays at the DPS
        // point's 6 and the target stays on that point.
        Assert.Contains("Viewport camera point not set or doesn't exist", Run("GameController.SetViewport 7", "frames 120"));
        Assert.Equal(6, Get<OrbitCameraController>("FreeplayCamera").zoomDistanceMax);
        Assert.True(Find("OrbitCameraTarget").transform.position == Find("DPSViewPoint").transform.position);
    }

    [Fact]
    public void TheSubMenuSlidesOpenAndNarrowsTheCameras()
    {
        // Opening slides the menu from x -900 to -500. After 15 frames it is partway there, and it
        // arrives by frame 31.
        Run("GameController.ButtonFreeplay", "frames 1", "GameController.OpenCloseSubMenu true", "frames 15");
        Assert.InRange(Find("SubMenu").transform.localPosition.x, -899, -501);
        Run("frames 16");
        Assert.Equal(-500, Find("SubMenu").transform.localPosition.x);
        var rect = Get<UnityEngine.Camera>("FreeplayCamera").rect;
        // Once the menu is open the freeplay camera gives up the 400 px the menu covers on a 1920
        // px screen. That leaves rect x at 400/1920 and width at 1520/1920.
        Assert.Equal((400f / 1920, 1520f / 1920), (rect.x, rect.width), new Near(0.001f));
        Assert.True(Shown("ViewportsActive"));
        Assert.False(Shown("ViewportsButton"));

        // Closing the menu returns it to -900, gives the camera back the full width and shows the
        // viewports button again.
        Run("GameController.OpenCloseSubMenu false", "frames 31");
        Assert.Equal(-900, Find("SubMenu").transform.localPosition.x);
        Assert.Equal(1, Get<UnityEngine.Camera>("FreeplayCamera").rect.width);
        Assert.True(Shown("ViewportsButton"));
    }

    [Fact]
    public void ClosingButRetainingViewportsShowsTheClosedIndicator()
    {
        Run("GameController.ButtonFreeplay", "GameController.SetViewport 1", "GameController.OpenCloseSubMenu true", "frames 31");
        Assert.True(Shown("ViewportsStillActiveSubMenuOpen"));
        // This call swaps the "still active" indicator from its open form to its closed form and
        // closes the menu.
        Run("GameController.CloseSubMenuButRetainViewPorts", "frames 31");
        Assert.True(Shown("ViewportsStillActiveSubMenuClosed"));
        Assert.False(Shown("ViewportsStillActiveSubMenuOpen") || Get<SlideMenu>("SubMenu").MenuIsOpen);

        // Viewport 4 clears the retained viewport, so the closed indicator is not shown after this
        // second call.
        Run("GameController.SetViewport 4", "GameController.CloseSubMenuButRetainViewPorts");
        Assert.False(Shown("ViewportsStillActiveSubMenuClosed"));
    }

    [Fact]
    public void TheDragHandleTogglesOnClickAndSnapsByTheHalfwayMark()
    {
        var menu = Get<SlideMenu>("SubMenu");
        // The drag handle sits at screen x 30 when closed and at 430 when open, which follows the
        // 400 px travel from -900 to -500.
        Run("GameController.ButtonFreeplay", "frames 31", "click 30 540", "frames 31");
        Assert.True(menu.MenuIsOpen);
        Run("click 430 540", "frames 31");
        Assert.False(menu.MenuIsOpen);

        // A drag from 30 to 300 moves 270 px, past the 200 px halfway mark, so the menu snaps
        // open.
        Run("begindrag 30 540", "drag 300 540", "enddrag 300 540", "frames 31");
        Assert.True(menu.MenuIsOpen);
        // A drag from 430 to 200 moves 230 px back, leaving x at -730, below the -700 midpoint, so
        // the menu snaps closed.
        Run("begindrag 430 540", "drag 200 540", "enddrag 200 540", "frames 31");
        Assert.False(menu.MenuIsOpen);
        Assert.Equal(-900, Find("SubMenu").transform.localPosition.x);
    }

    [Fact]
    public void TheMenuFollowsADragRightOfItsPivotInAShiftedCanvasAndSnapsByItsLocalPosition()
    {
        Run("GameController.ButtonFreeplay", "frames 31");
        Find("UI").transform.position = new Vector3(200, 0, 0);
        // The closed menu's pivot is at screen x 260; the pointer takes hold 30 px right of it.
        Run("begindrag 290 540", "drag 200 540");
        // Dragging left of the grab point cannot push the menu beyond its closed position of -900.
        Assert.Equal(-900, Find("SubMenu").transform.localPosition.x, 3);
        Run("drag 340 540");
        // A 50 px drag right of the grab point moves the local x by the same 50, from -900 to
        // -850.
        Assert.Equal(-850, Find("SubMenu").transform.localPosition.x, 3);
        Run("enddrag 340 540", "frames 31");
        // The snap compares the local position: -850 is still below the -700 midpoint, so the menu
        // closes even though the canvas is shifted.
        Assert.False(Get<SlideMenu>("SubMenu").MenuIsOpen);
        Assert.Equal(-900, Find("SubMenu").transform.localPosition.x);
    }

    [Fact]
    public void PopupsSwitchContentAndSubPopups()
    {
        Run("GameController.ButtonFreeplay", "GameController.ButtonOpenPopups");
        Assert.True(Shown("Popups"));
        Assert.False(Shown("SideMenu"));
        Assert.True(Highlighted("PopupButton1") && Highlighted("OverviewButton"));

        // ChangePopup takes an index one lower than the button number, so 2 selects PopupButton3
        // and PopupContent3. Every other button stays interactable and every other content stays
        // hidden.
        Run("GameController.ChangePopup 2");
        for (int i = 1; i <= 8; i++)
        {
            Assert.Equal(i == 3, Highlighted("PopupButton" + i));
            Assert.Equal(i != 3, Get<Button>("PopupButton" + i).interactable);
            Assert.Equal(i == 3, Shown("PopupContent" + i));
        }
        Assert.True(Shown("UI/Popups/PopupContent3/Overview"));

        // Sub-popup 1 shows Benefits and sub-popup 2 shows Experience. Each swaps the visible page
        // together with its highlighted button.
        Run("GameController.ButtonSubPopup 1");
        Assert.True(Shown("UI/Popups/PopupContent3/Benefits") && Highlighted("BenefitsButton"));
        Assert.False(Shown("UI/Popups/PopupContent3/Overview") || Highlighted("OverviewButton"));
        Run("GameController.ButtonSubPopup 2");
        Assert.True(Shown("UI/Popups/PopupContent3/Experience") && Highlighted("ExperienceButton"));

        // Closing popups opened from freeplay returns to freeplay's side menu.
        Run("GameController.ButtonClosePopups");
        Assert.True(Shown("SideMenu") && Shown("FreePlayButtonActive"));
        Assert.False(Shown("Popups"));

        // Reopening keeps popup 3 but resets the sub-popup to Overview. The Experience button is
        // interactable again.
        Run("GameController.ButtonOpenPopups");
        Assert.True(Shown("UI/Popups/PopupContent3/Overview") && Highlighted("OverviewButton"));
        Assert.False(Get<Button>("OverviewButton").interactable);
        Assert.False(Shown("UI/Popups/PopupContent3/Experience") || Highlighted("ExperienceButton"));
        Assert.True(Get<Button>("ExperienceButton").interactable);
    }

    [Fact]
    public void ClosingPopupsOpenedFromArReturnsToAr()
    {
        // Closing popups goes back to the mode they were opened from, here AR with its active
        // button and tutorial target.
        Run("GameController.ButtonAR", "GameController.ButtonOpenPopups", "GameController.ButtonClosePopups");
        Assert.Equal(GameController.mode.arMode, Get<GameController>("GameController").currentMode);
        Assert.True(Shown("ARButtonActive") && Shown("TutorialTarget"));
    }

    [Fact]
    public void ModifyButtonOnPressHighlightsAndKeepsTheButtonInteractable()
    {
        Run("GameController.ButtonOpenPopups", "CustomButton@PopupButton5.ModifyButtonOnPress");
        Assert.True(Highlighted("PopupButton5") && Get<Button>("PopupButton5").interactable);
    }

    [Fact]
    public void ToggleLabelsHidesAndShowsTheLabels()
    {
        // Each toggle flips the labels, and the visible label button always shows the opposite
        // state.
        Run("GameController.ToggleLabels");
        Assert.False(Shown("Labels") || Shown("LabelButtonOff"));
        Assert.True(Shown("LabelButtonOn"));
        Run("GameController.ToggleLabels");
        Assert.True(Shown("Labels") && Shown("LabelButtonOff"));
    }

    [Fact]
    public void LinksOpenTheirAddresses()
    {
        // Opening an address prints "OpenURL" followed by it. Without an argument the handler uses
        // its own fixed address.
        Assert.Contains("OpenURL http://www.studio-downloads.example/downloads/target-gturbine.pdf", Run("GameController.OpenURL"));
        Assert.Contains("OpenURL https://example.com/page", Run("GameController.OpenWebPage https://example.com/page"));
    }
}
