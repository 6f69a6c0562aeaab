// Stand-in for the MegaShape spline package (MegaShape): a path of straight pieces through its
// knots, placed relative to the object's position.
using UnityEngine;

public class MegaShape : MonoBehaviour
{
    public Vector3[] knots = new Vector3[0];

    /// <summary>
    /// The nearest point of the path in world space, with the knot that starts its piece, the
    /// piece's direction and the fraction of the path (by pieces) where it lies. The pieces are
    /// straight, so the point is exact and iterations are not needed.
    /// </summary>
    public Vector3 FindNearestPointWorld(Vector3 point, int iterations, ref int knot, ref Vector3 tangent, ref float alpha)
    {
        Vector3 nearest = transform.position;
        float nearestDistance = float.MaxValue;
        for(int i = 0; i + 1 < knots.Length; i++) {
            Vector3 start = transform.position + knots[i], piece = knots[i + 1] - knots[i];
            float t = Mathf.Max(0, Mathf.Min(1, Vector3.Dot(point - start, piece) / Vector3.Dot(piece, piece)));
            Vector3 onPiece = start + piece * t;
            if((point - onPiece).magnitude < nearestDistance) {
                nearestDistance = (point - onPiece).magnitude;
                nearest = onPiece;
                knot = i;
                tangent = piece.normalized;
                alpha = (i + t) / (knots.Length - 1);
            }
        }
        return nearest;
    }
}
