using UnityEngine;

/// <summary>
/// Marks a course object for the player and the vehicles: what it is, and for a jump pad the
/// upward speed it gives.
/// </summary>
public class MGWaterObject : MonoBehaviour
{
    public enum WaterObjectType
    {
        FLOAT,
        MOVE_FLOAT,
        JUMP,
        SLIDE,
        SLIDE_TUBE,
        RIVER_TUBE,
        BOAT,
        OBSTACLE,
        STAR_GAME,
        STAR_CLEAR,
        CLEAR_ZONE
    };

    public WaterObjectType waterObjectType;
    public float jumpForce = 8.0f;
}
