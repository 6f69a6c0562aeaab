// Stand-in for the Dynamic Water System package (LostPolygon.DynamicWaterSystem, DW_WaterSplash):
// a flat water surface at the height of its object. A body that goes below it gets
// OnFluidVolumeEnter, one that comes out OnFluidVolumeExit; a body with BuoyancyForce floats on it
// and is slowed by it.
using System.Collections.Generic;
using UnityEngine;

namespace LostPolygon.DynamicWaterSystem
{
    public interface IDynamicWaterFluidVolume
    {
        float GetWaterLevel(Vector3 point);
    }

    public class BuoyancyForce : MonoBehaviour {}

    public class DynamicWater : MonoBehaviour, IDynamicWaterFluidVolume
    {
        private List<Rigidbody> inside = new List<Rigidbody>();

        public float GetWaterLevel(Vector3 point) { return transform.position.y; }

        void Update()
        {
            float level = transform.position.y;
            foreach(GameObject gameObject in Engine.objects.ToArray()) {
                Rigidbody body = gameObject.GetComponent<Rigidbody>();
                if(!body) continue;
                Vector3 position = body.transform.position;
                bool isIn = Engine.TakesPart(gameObject) && position.y <= level;
                if(isIn != inside.Contains(body)) {
                    if(isIn) inside.Add(body); else inside.Remove(body);
                    gameObject.SendMessage(isIn ? "OnFluidVolumeEnter" : "OnFluidVolumeExit", this);
                }
                if(isIn && gameObject.GetComponent<BuoyancyForce>()) {
                    // Held at the surface, and slowed by the water.
                    Vector3 velocity = body.velocity * (1 - Time.deltaTime);
                    body.velocity = new Vector3(velocity.x, Mathf.Max(0, velocity.y), velocity.z);
                    body.angularVelocity = body.angularVelocity * (1 - 2 * Time.deltaTime);
                    body.transform.position = new Vector3(position.x, level, position.z);
                }
            }
        }
    }
}

/// <summary>The splash the player makes in water; the stand-in draws nothing.</summary>
public class DW_WaterSplash : MonoBehaviour {}
