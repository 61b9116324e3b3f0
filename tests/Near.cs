/*
 * Tolerance comparer passed to xUnit's Assert.Equal for vectors and float pairs. It returns a
 * constant hash so that any comparison falls through to the tolerance checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Compares vectors and pairs of numbers within a tolerance.</summary>
public class Near : IEqualityComparer<Vector3>, IEqualityComparer<(float, float)>
{
    readonly float tolerance;

    public Near(float tolerance) => this.tolerance = tolerance;

    /// <summary>
    /// Vectors match when their distance is at most the tolerance, bounds included.
    /// </summary>
    public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= tolerance;
    /// <summary>
    /// Each item of the pair is checked on its own against the tolerance.
    /// </summary>
    public bool Equals((float, float) a, (float, float) b) => Math.Abs(a.Item1 - b.Item1) <= tolerance && Math.Abs(a.Item2 - b.Item2) <= tolerance;
    public int GetHashCode(Vector3 v) => 0;
    public int GetHashCode((float, float) v) => 0;
}
