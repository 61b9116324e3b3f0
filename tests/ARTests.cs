/*
 * Drives the AR mode with Run commands and then asserts on the scene objects that Shown, Get and
 * Find return. The tests cover entering and leaving AR, the refused camera permission, the state
 * events, camera switching, touch placement and its misses, dragging and scaling, restoring the
 * freeplay pose, the hint sequence and the saved hint setting. Run calls controller methods by
 * name or feeds frames, touches and planes, and returns the printed text. Several tests begin with
 * EnterARWithAFloor.
 */
using System.Collections.Generic;
using Bloc.ARFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ARTests : AppTest
{
    static Transform ARModel => Find("ARModel").transform;
    static UnityEngine.Camera ARCamera => Get<UnityEngine.Camera>("ARCamera");

    // In AR with a floor detected in front of the AR camera, whose screen centre meets it 3 m away.
    void EnterARWithAFloor() => Run("GameController.ButtonAR", "frames 1", "plane 0 0 3", "frames 2");

    [Fact]
    public void ButtonARTurnsOnARAndButtonFreeplayLeavesIt()
    {
        Run("GameController.ButtonAR", "frames 1");
        Assert.False(Shown("FreeplayCamera"));
        Assert.True(Shown("ARCameraRig") && Shown("CylinderTarget") && Shown("TableTarget") && Shown("ARFramework") && Shown("TutorialTarget"));
        Assert.True(Get<ARController>("ARFramework").IsAR && Get<UnityEngine.XR.ARFoundation.ARSession>("ARSession").enabled);
        Assert.False(Get<Button>("ViewportsButton").enabled);
        // While AR is on, the viewports button is disabled and faded to alpha 0.2, compared to
        // three decimals.
        Assert.Equal(0.2f, Get<Image>("ViewportsButton").color.a, 3);

        // Finding the cylinder target hides the tutorial target, and losing it shows the tutorial
        // again.
        Run("GameController.TargetWasFound Cylinder");
        Assert.False(Shown("TutorialTarget"));
        Run("GameController.TargetWasLost Cylinder");
        Assert.True(Shown("TutorialTarget"));

        Run("GameController.ButtonFreeplay");
        Assert.True(Shown("FreeplayCamera") && Get<Button>("ViewportsButton").enabled);
        Assert.False(Shown("ARCameraRig") || Shown("ARFramework") || Get<ARController>("ARFramework").IsAR || Shown("TutorialTarget"));
    }

    [Fact]
    public void WithoutCameraPermissionARIsRequestedAndStaysOff()
    {
        string printed = Run("camera refuse", "GameController.ButtonAR", "frames 1");
        // Application.RequestUserAuthorization prints this text with its mode, so the output shows
        // the permission was requested.
        Assert.Contains("RequestUserAuthorization WebCam", printed);
        Assert.False(Get<ARController>("ARFramework").IsAR || Get<UnityEngine.XR.ARFoundation.ARSession>("ARSession").enabled);
        Assert.False(ARCamera.enabled);
    }

    [Fact]
    public void StateChangesRaiseBothEventsAndPauseResetsTheSessionOnlyInAR()
    {
        var states = new List<bool>();
        var inverted = new List<bool>();
        // The listeners are added before AR starts, so one entry and one exit give true, false and
        // the inverted false, true.
        Get<ARController>("ARFramework").OnARStateChanged.AddListener(states.Add);
        Get<ARController>("ARFramework").OnARStateChangedInverted.AddListener(inverted.Add);
        Run("GameController.ButtonAR", "frames 1");
        Assert.Contains("ARSession reset", Run("pause"));
        Assert.DoesNotContain("ARSession reset", Run("resume"));
        Run("GameController.ButtonFreeplay");
        Assert.DoesNotContain("ARSession reset", Run("pause"));
        Assert.Equal(new[] { true, false }, states);
        Assert.Equal(new[] { false, true }, inverted);
    }

    [Fact]
    public void ARSwitchesTheCamerasAndPlacementModeTheirPlaneLayer()
    {
        var freeplayCamera = Get<UnityEngine.Camera>("FreeplayCamera");
        Run("GameController.ButtonAR", "frames 1");
        Assert.True(ARCamera.enabled);
        Assert.False(freeplayCamera.enabled);
        // 1 << 8 is 256, the bit for layer 8; the AR camera renders that layer until placement
        // mode is turned off.
        Assert.NotEqual(0, ARCamera.cullingMask & 1 << 8);

        Run("GameController.ToggleARPlacementMode false");
        Assert.Equal(0, ARCamera.cullingMask & 1 << 8);

        Run("GameController.ButtonFreeplay");
        Assert.True(freeplayCamera.enabled);
        Assert.False(ARCamera.enabled);
    }

    [Fact]
    public void ATouchOnTheFloorPlacesTheModel()
    {
        EnterARWithAFloor();
        Assert.False(Shown("ARModel"));
        Run("touch 960,540,0,0,Began", "frames 1", "touch");
        Assert.True(Shown("ARModel") && Get<ARModelController>("ARFramework").ModelPlaced);
        // The expected spot is x 0, y 0, z 1.5·√3 ≈ 2.598, which equals 3·cos 30°.
        Assert.Equal(new Vector3(0, 0, 1.5f * (float)System.Math.Sqrt(3)), ARModel.position, new Near(0.01f));

        Run("GameController.ToggleARPlacementMode false");
        Assert.False(Shown("LockPlacementButton"));
        Assert.True(Shown("UnlockPlacementButton"));
    }

    [Fact]
    public void TouchesThatMissOrReachTooFarPlaceNothing()
    {
        EnterARWithAFloor();
        // A touch at the top edge, y 1080, misses the floor, and one at y 800 exceeds the raycast
        // distance; each prints its own message.
        Assert.Contains("PlaceModel Hit Failed", Run("touch 960,1080,0,0,Began", "frames 1"));
        Assert.Contains("maxRaycastDistance reached", Run("touch 960,800,0,0,Began", "frames 1"));
        Assert.False(Shown("ARModel") || Get<ARModelController>("ARFramework").ModelPlaced);
    }

    [Fact]
    public void TouchesOverUIOrEndingAreIgnored()
    {
        EnterARWithAFloor();
        // An Ended touch is ignored, and once the EventSystem reports the pointer over UI, a Began
        // touch is ignored too.
        Run("touch 960,540,0,0,Ended", "frames 1");
        EventSystem.current.pointerOverGameObject = true;
        Run("touch 960,540,0,0,Began", "frames 1");
        Assert.False(Get<ARModelController>("ARFramework").ModelPlaced);
    }

    [Fact]
    public void DraggingTurnsTheModelAndScaleShowsOnTheNextFrame()
    {
        EnterARWithAFloor();
        Run("touch 960,540,0,0,Began", "frames 1", "GameController.ToggleARPlacementMode false", "touch 1010,540,50,0,Moved", "frames 1", "touch");
        // A 50-pixel rightward drag expects a yaw of 355, that is −5°, because eulerAngles folds
        // negative angles into 0..360.
        Assert.Equal(355, ARModel.eulerAngles.y, 2);

        Run("ARModelController.Toggle_ScaleIsLargeSize true");
        // The large size takes effect on the next frame: 0.1 before it, 1 after.
        Assert.Equal(0.1f, ARModel.localScale.x, 3);
        Run("frames 1");
        Assert.Equal(1, ARModel.localScale.x, 3);
        Run("ARModelController.Toggle_ScaleIsLargeSize false", "frames 1");
        Assert.Equal(0.1f, ARModel.localScale.x, 3);
        Run("ARModelController.Slider_ScaleIsLargeSize 0.5", "frames 1");
        // 0.55 equals 0.1 + (1 − 0.1) × 0.5.
        Assert.Equal(0.55f, ARModel.localScale.x, 3);
    }

    [Fact]
    public void LeavingARRestoresTheFreeplayPoseAndReturningShowsTheLoadingScreenFirst()
    {
        var fractions = new List<float>();
        Get<ARModelController>("ARFramework").OnModelScaleChanged.AddListener(fractions.Add);
        EnterARWithAFloor();
        Run("touch 960,540,0,0,Began", "frames 1", "touch", "ARModelController.Slider_ScaleIsLargeSize 0.5", "frames 1");
        var placed = ARModel.position;

        Run("GameController.ButtonFreeplay");
        // Leaving AR puts the model back at the origin with unit scale, and the last reported
        // fraction stays 0.5.
        Assert.Equal((Vector3.zero, Vector3.one), (ARModel.position, ARModel.localScale));
        Assert.True(Shown("ARModel"));
        Assert.Equal(0.5f, fractions[^1], 3);

        Run("GameController.ButtonAR", "frames 1");
        // Coming back shows the loading screen for 60 frames in all, then the model reappears
        // where it was placed.
        Assert.True(Shown("ARLoadingScreen"));
        Assert.False(Shown("ARModel"));
        Run("frames 59");
        Assert.False(Shown("ARLoadingScreen"));
        Assert.True(Shown("ARModel"));
        Assert.Equal(placed, ARModel.position, new Near(0.001f));
    }

    [Fact]
    public void HintsShowTheSafetyMessageThenThePlaneHintThenThePlacementHint()
    {
        Assert.False(Shown("ARSafetyMessage"));
        Run("GameController.ButtonAR", "frames 1");
        Assert.True(Shown("ARSafetyMessage"));
        Assert.False(Shown("ARPlaneDetectionHint") || Shown("ARPlacementHint"));
        Run("ARHintController.Button_ConfirmSafetyMessage");
        Assert.True(Shown("ARPlaneDetectionHint"));
        // The plane hint stays through the frame in which the plane is found, and the placement
        // hint replaces it one frame later.
        Run("plane 0 0 3", "frames 1");
        Assert.True(Shown("ARPlaneDetectionHint"));
        Run("frames 1");
        Assert.True(Shown("ARPlacementHint"));
        Assert.False(Shown("ARSafetyMessage") || Shown("ARPlaneDetectionHint"));
        Run("touch 960,540,0,0,Began", "frames 1");
        Assert.False(Shown("ARPlacementHint"));
    }

    [Fact]
    public void DisablingTheHintIsSavedAndReadOnTheNextStart()
    {
        Run("ARHintController.Toggle_DisableARHint true");
        // After the restart, AR skips the safety message and opens on the plane hint.
        Scene.Start();
        Run("GameController.ButtonAR", "frames 1");
        Assert.False(Shown("ARSafetyMessage"));
        Assert.True(Shown("ARPlaneDetectionHint"));
    }

    [Fact]
    public void ThePlacementToggleIconsFollowPlacementMode()
    {
        Run("GameController.ButtonAR", "frames 1");
        Assert.True(Shown("PlacementModeIcon"));
        Assert.False(Shown("RotateModeIcon"));
        Run("GameController.ToggleARPlacementMode false");
        Assert.True(Shown("RotateModeIcon") && !Get<Toggle>("PlacementToggle").isOn);
        Assert.False(Shown("PlacementModeIcon"));
    }
}
