using UnityEngine;

public static class Utils
{
    /// <summary>
    /// A random unit vector at most angle degrees from direction, spread evenly over that cap of the
    /// sphere. 90 degrees about up gives the upper hemisphere.
    /// </summary>
    public static Vector3 GetPointOnUnitSphereCap(Vector3 direction, float angle)
    {
        Vector3 axis = direction.normalized;
        // Any two directions at right angles to the axis span the cap's base.
        Vector3 side = Vector3.Cross(axis, Mathf.Abs(axis.y) < 0.9f ? Vector3.up : Vector3.right).normalized;
        Vector3 otherSide = Vector3.Cross(axis, side);

        // The height along the axis is uniform over the cap, which makes the area uniform.
        float height = Random.Range(Mathf.Cos(angle * Mathf.Deg2Rad), 1f);
        float radius = Mathf.Sqrt(1 - height * height);
        float turn = Random.Range(0f, 2 * Mathf.PI);

        return axis * height + (side * Mathf.Cos(turn) + otherSide * Mathf.Sin(turn)) * radius;
    }
}
