using UnityEngine;
using LostPolygon.DynamicWaterSystem;

/// <summary>
/// A slide tube, river tube or boat. The riding player steers it; the vehicle keeps what it
/// touches: the slide and its path, and the water it floats in.
/// </summary>
public class MGVehicle : MonoBehaviour
{
    public MGWaterPlayer player;
    public MGVehicleDummy vehicleDummy;
    public MegaShape path;

    public float speed = 100.0f;
    public float LRRotation = 90.0f;
    public float forceSpeed = 300.0f;
    public float intoWaterMaxVelocity = 5.0f;
    public float torque = 300.0f;
    public float jumpTorque = 150.0f;
    public float jumpSpeed = 5.0f;

    public bool touchSlide = false;
    public bool isInWater = false;
    public bool canJump = false;
    public IDynamicWaterFluidVolume water = null;

    /// <summary>
    /// A slide sets the path that the player follows, and it stays after the contact ends, until
    /// the player gets off. While a player rides, each water object touched goes to that player.
    /// </summary>
    void OnCollisionEnter(Collision collisionInfo) {
        MGWaterObject waterObject = collisionInfo.gameObject.GetComponent<MGWaterObject>();
        if(!waterObject) {
            return;
        }

        if(waterObject.waterObjectType == MGWaterObject.WaterObjectType.SLIDE) {
            touchSlide = true;
            path = waterObject.GetComponent<MegaShape>();
        }

        if(player) {
            player.OnCollisionVehicle(waterObject);
        }
    }

    void OnCollisionExit(Collision collisionInfo) {
        MGWaterObject waterObject = collisionInfo.gameObject.GetComponent<MGWaterObject>();
        if(waterObject && waterObject.waterObjectType == MGWaterObject.WaterObjectType.SLIDE) {
            touchSlide = false;
        }
    }

    /// <summary>
    /// Coming down into water allows one more jump.
    /// </summary>
    void OnFluidVolumeEnter(IDynamicWaterFluidVolume eventWater) {
        isInWater = true;
        water = eventWater;
        canJump = true;
    }

    void OnFluidVolumeExit(IDynamicWaterFluidVolume eventWater) {
        isInWater = false;
        water = null;
    }
}
