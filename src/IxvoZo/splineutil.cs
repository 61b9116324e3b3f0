/*
 * Keeps spline indices and positions in range. ClampIndex and WrapIndex hold control-point indices
 * within 0..len-1, by clamping or by cycling. WrapPosition does the same for a distance along a
 * spline of length len, following BaseSpline's wrap mode.
 */
using UnityEngine;

namespace IxvoZo
{
    public class SplineUtil
    {
        #region For Catmull-Rom and Bezier (point-based) splines
        /// <summary>
        /// Values below 0 become 0 and values above len - 1 become len - 1. With len 0, every
        /// non-negative idx becomes -1.
        /// </summary>
        public static int ClampIndex(int idx, int len)
        {
            if (idx < 0) {
                idx = 0;
            } else if (idx > (len - 1)) {
                idx = len - 1;
            }
            return idx;
        }

        /// <summary>
        /// Maps idx into 0..len-1 cyclically, e.g. idx -1 with len 4 gives (4 + (-1 % 4)) % 4 = 3.
        /// </summary>
        public static int WrapIndex(int idx, int len)
        {
            if (idx < 0) {
                idx = (len + (idx % len)) % len;
            } else if (idx >= (len - 1)) {
                // An idx equal to len - 1 also goes through the modulo, which leaves it unchanged.
                idx = idx % len;
            }
            return idx;
        }
        #endregion



        public static float WrapPosition(BaseSpline.SplineWrapMode wrapmode, float pos, float len)
        {
            // Any mode other than Clamp and Loop returns pos unchanged.
            switch (wrapmode) {
                case BaseSpline.SplineWrapMode.Clamp:
                    if (pos < 0) {
                        pos = 0;
                    } else if (pos > len) {
                        pos = len;
                    }
                    break;

                case BaseSpline.SplineWrapMode.Loop:
                    if (pos < 0) {
                        // For example, pos -2.5 with len 2 gives n = 2 and pos 1.5. An exact
                        // negative multiple such as -2 lands on len, not on 0.
                        int n = (int)(-pos / len) + 1;
                        pos += n * len;
                    } else if (pos >= len) {
                        // For example, pos 5 with len 2 gives n = 2 and pos 1.
                        int n = (int)(pos / len);
                        pos -= n * len;
                    }
                    break;
            }

            return pos;
        }
    }
}
