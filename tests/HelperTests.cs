/*
 * Checks the scene's helper components once the AppTest base has started it: view-sized scaling,
 * edge docking, camera rect resizing, UV scrolling, spinning, and spline index maths. It also
 * checks the in-app browser messages. Components with their own update are stepped with "frames".
 * Static helpers are called through commands, and their printed answers are compared after
 * removing "\r".
 */
using UnityEngine;
using Xunit;

public class HelperTests : AppTest
{
    [Fact]
    public void ScreenSizeModifierSizesTheTransformOrTheRectTransformToTheView()
    {
        // A plain Transform is scaled to the view in x and y and keeps its z of 0.1. A
        // RectTransform instead gets a 1920×1080 sizeDelta and keeps unit scale.
        Assert.Equal(new Vector3(1948, 1090, 0.1f), Find("UIBackground").transform.localScale, new Near(0.001f));
        var panel = Get<RectTransform>("UIPanel");
        Assert.Equal((1920f, 1080f), (panel.sizeDelta.x, panel.sizeDelta.y));
        Assert.Equal(Vector3.one, panel.localScale);
    }

    [Fact]
    public void DockerMovesItsElementToTheEdgePlusTheTruncatedOffset()
    {
        Assert.Equal(new Vector3(859, 489, 0), Find("DockedElement").transform.position);
    }

    [Theory]
    [InlineData(UIElementDocker.DOCK_POSITION_H.Left, UIElementDocker.DOCK_POSITION_V.Bottom, -949, -543, true)]
    [InlineData(UIElementDocker.DOCK_POSITION_H.Middle, UIElementDocker.DOCK_POSITION_V.Middle, 10, -3, true)]
    [InlineData(UIElementDocker.DOCK_POSITION_H.None, UIElementDocker.DOCK_POSITION_V.None, 15, 96, true)]
    // Through a perspective camera the right edge is taken at the near plane, 100 in front of it.
    [InlineData(UIElementDocker.DOCK_POSITION_H.Right, UIElementDocker.DOCK_POSITION_V.None, 113, 96, false)]
    public void DockerEdges(UIElementDocker.DOCK_POSITION_H horizontal, UIElementDocker.DOCK_POSITION_V vertical, float x, float y, bool orthographic)
    {
        // Each case builds a fresh docker at (5, 100, 7) with offset (10.7, -3.4). None/None gives
        // 5 + 10.7 = 15.7 and 100 − 3.4 = 96.6, truncated to 15 and 96, and z always stays 7.
        var docker = new GameObject("Docked", typeof(RectTransform), typeof(UIElementDocker)).GetComponent<UIElementDocker>();
        docker.transform.position = new Vector3(5, 100, 7);
        docker.uiCamera = Get<UnityEngine.Camera>("UICamera");
        (docker.uiCamera.orthographic, docker.uiCamera.nearClipPlane) = (orthographic, 100);
        docker.elementPositionOffset = new Vector2(10.7f, -3.4f);
        (docker.dockHorizontal, docker.dockVertical) = (horizontal, vertical);
        // One frame lets the docker run its update and move.
        Run("frames 1");
        Assert.Equal(new Vector3(x, y, 7), docker.transform.position);
    }

    [Fact]
    public void ResizeFreeplayCamLeavesThePanelsPartOfTheScreen()
    {
        var rect = Get<UnityEngine.Camera>("ResizedCamera").rect;
        // The resized camera starts a quarter of the way across the screen and spans the remaining
        // three quarters.
        Assert.Equal((0.25f, 0.75f), (rect.x, rect.width), new Near(0.0001f));
    }

    [Fact]
    public void ScrollingUVsMovesTheOffsetByRateTimesTimeAndCatchesUpWhenReenabled()
    {
        var renderer = Get<Renderer>("ScrollingUVs");
        float Offset() => renderer.materials[0].GetTextureOffset("_MainTex").x;
        float start = Offset();
        Run("frames 60");
        // Sixty frames scroll the x offset by 1, and the assertion compares to 3 decimal places.
        Assert.Equal(1, Offset() - start, 3);

        renderer.enabled = false;
        Run("frames 30");
        // While the renderer is disabled, 30 frames leave the offset unchanged. Thirty frames
        // after re-enabling, the total reaches 2, so the skipped time is made up.
        Assert.Equal(1, Offset() - start, 3);
        renderer.enabled = true;
        Run("frames 30");
        Assert.Equal(2, Offset() - start, 3);
    }

    [Fact]
    public void SpinnersTurnAtTheirSpeedAboutTheirAxes()
    {
        float up = Find("SpinUp").transform.eulerAngles.y, forward = Find("SpinForward").transform.eulerAngles.z;
        Run("frames 60");
        // Over 60 frames each spinner turns 100 degrees, one about y and the other about z.
        Assert.Equal(up + 100, Find("SpinUp").transform.eulerAngles.y, 2);
        Assert.Equal(forward + 100, Find("SpinForward").transform.eulerAngles.z, 2);
    }

    [Fact]
    public void SplineUtilAnswersFromTheStart()
    {
        string printed = Run("IxvoZo.SplineUtil.ClampIndex 7 4", "IxvoZo.SplineUtil.WrapIndex -1 4",
            "IxvoZo.SplineUtil.WrapPosition Loop -2.5 2", "IxvoZo.SplineUtil.WrapPosition Clamp 5 2");
        // These results match the direct calls in RulesTests: clamp 7 into 4 gives 3, wrap -1
        // gives 3, loop -2.5 over 2 gives 1.5, and clamp 5 to 2 gives 2.
        Assert.Equal("3\n3\n1.5\n2\n", printed.Replace("\r", ""));
    }

    [Fact]
    public void BrowserOpenerOpensThePageAndClearsTheCache()
    {
        Assert.Contains("InAppBrowser opens https://www.google.com titled \"InAppBrowser example\"", Run("BrowserOpener.OnButtonClicked"));
        // Clearing the cache prints the button's own message and then the browser's confirmation.
        string printed = Run("BrowserOpener.OnClearCacheClicked");
        Assert.Contains("Clear Cache!", printed);
        Assert.Contains("InAppBrowser cache cleared", printed);
    }

    [Fact]
    public void APingFromThePageRunsThePongScriptAndOtherMessagesDoNothing()
    {
        // A "ping" from the page is logged and answered by running a script, while any other
        // message prints nothing at all.
        Assert.Equal("Ping message received!\nInAppBrowser runs alert('pong!')\n", Run("page ping").Replace("\r", ""));
        Assert.Equal("", Run("page pong"));
    }
}
