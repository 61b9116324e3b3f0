// Stand-in for the spline package's BaseSpline: only its wrap modes, which IxvoZo.SplineUtil takes.
public class BaseSpline
{
    public enum SplineWrapMode { Clamp, Loop }
}
