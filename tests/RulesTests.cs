/*
 * Tests pure rules with no scene: SlideMenu's easing curves and SplineUtil's index and position
 * wrapping.
 */
using IxvoZo;
using Xunit;

// The engine stand-in's world is static, as Unity's is, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    [Theory]
    [InlineData(SlideMenu.EASING_TYPE.Linear)]
    [InlineData(SlideMenu.EASING_TYPE.QuadraticIn)]
    [InlineData(SlideMenu.EASING_TYPE.QuadraticOut)]
    [InlineData(SlideMenu.EASING_TYPE.CubicIn)]
    [InlineData(SlideMenu.EASING_TYPE.CubicOut)]
    public void EachPolynomialCurveRunsFromStartToStartPlusDelta(SlideMenu.EASING_TYPE type)
    {
        // Curves take (time, start, delta, duration). At time 0 every polynomial gives the start,
        // 2, and at the full duration 0.5 it gives 2 + 3 = 5.
        var curve = SlideMenu.GetInterpolator(type);
        Assert.Equal(2f, curve(0, 2, 3, 0.5f), 5);
        Assert.Equal(5f, curve(0.5f, 2, 3, 0.5f), 5);
    }

    [Fact]
    public void ExponentialCurvesEndOnlyNearTheirEnds()
    {
        var expIn = SlideMenu.GetInterpolator(SlideMenu.EASING_TYPE.ExponentialIn);
        var expOut = SlideMenu.GetInterpolator(SlideMenu.EASING_TYPE.ExponentialOut);
        // Exponential easing starts and ends 2^-10 = 1/1024 away from its ends, never exactly on
        // them.
        Assert.Equal(1f / 1024, expIn(0, 0, 1, 1), 5);
        Assert.Equal(1f, expIn(1, 0, 1, 1), 5);
        Assert.Equal(0f, expOut(0, 0, 1, 1), 5);
        Assert.Equal(1 - 1f / 1024, expOut(1, 0, 1, 1), 5);
    }

    [Fact]
    public void CurvesEaseAsNamedAndAnUnlistedTypeFallsBackToLinear()
    {
        // At half the duration QuadraticOut gives 1 − 0.5² = 0.75, QuadraticIn gives 0.5² = 0.25
        // and CubicIn gives 0.5³ = 0.125.
        Assert.Equal(0.75f, SlideMenu.GetInterpolator(SlideMenu.EASING_TYPE.QuadraticOut)(0.25f, 0, 1, 0.5f), 5);
        Assert.Equal(0.25f, SlideMenu.GetInterpolator(SlideMenu.EASING_TYPE.QuadraticIn)(0.25f, 0, 1, 0.5f), 5);
        Assert.Equal(0.125f, SlideMenu.GetInterpolator(SlideMenu.EASING_TYPE.CubicIn)(0.25f, 0, 1, 0.5f), 5);
        // An undefined value 99 falls back to linear, which is not clamped: time 1 over duration
        // 0.5 gives 2.
        var fallback = SlideMenu.GetInterpolator((SlideMenu.EASING_TYPE)99);
        Assert.Equal(0.5f, fallback(0.25f, 0, 1, 0.5f), 5);
        Assert.Equal(2f, fallback(1, 0, 1, 0.5f), 5);
    }

    /// <summary>
    /// Indices are clamped into 0 to length − 1. For length 0 the upper bound is −1, so index 1
    /// gives −1.
    /// </summary>
    [Theory]
    [InlineData(7, 4, 3)]
    [InlineData(-2, 4, 0)]
    [InlineData(2, 4, 2)]
    [InlineData(1, 0, -1)]
    public void ClampIndexKeepsTheIndexInRange(int index, int length, int expected)
    {
        Assert.Equal(expected, SplineUtil.ClampIndex(index, length));
    }

    /// <summary>
    /// Wrapping stays non-negative in both directions: -5 over 4 gives 3, -4 gives 0 and 5 gives 1.
    /// </summary>
    [Theory]
    [InlineData(-1, 4, 3)]
    [InlineData(-5, 4, 3)]
    [InlineData(-4, 4, 0)]
    [InlineData(5, 4, 1)]
    [InlineData(3, 4, 3)]
    [InlineData(1, 4, 1)]
    public void WrapIndexCyclesInBothDirections(int index, int length, int expected)
    {
        Assert.Equal(expected, SplineUtil.WrapIndex(index, length));
    }

    /// <summary>
    /// Loop wraps into 0 up to length, so -2.5 over 2 gives 1.5. Clamp pins to 0 and length, so 5
    /// gives 2.
    /// </summary>
    [Theory]
    [InlineData(BaseSpline.SplineWrapMode.Loop, -2.5f, 2f, 1.5f)]
    [InlineData(BaseSpline.SplineWrapMode.Loop, 5f, 2f, 1f)]
    [InlineData(BaseSpline.SplineWrapMode.Loop, 1f, 2f, 1f)]
    [InlineData(BaseSpline.SplineWrapMode.Clamp, 5f, 2f, 2f)]
    [InlineData(BaseSpline.SplineWrapMode.Clamp, -1f, 2f, 0f)]
    [InlineData(BaseSpline.SplineWrapMode.Clamp, 1.5f, 2f, 1.5f)]
    public void WrapPositionLoopsOrClamps(BaseSpline.SplineWrapMode mode, float position, float length, float expected)
    {
        Assert.Equal(expected, SplineUtil.WrapPosition(mode, position, length), 5);
    }
}
