using UnityEngine;

/// <summary>
/// The seat of a vehicle, where the riding player sits. What its trigger enters goes to that
/// player.
/// </summary>
public class MGVehicleDummy : MonoBehaviour
{
    public MGWaterPlayer player;

    void OnTriggerEnter(Collider other) {
        if(player && player.vehicle) {
            player.OnPlayerDummyTrigger(this, other);
        }
    }
}
