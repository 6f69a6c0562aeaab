// Stand-in for the CN Controls joystick (CNJoystick): it raises its events when the host moves,
// touches or lifts a finger on it. An inactive joystick ignores fingers.
using System;
using UnityEngine;

public class CNJoystick : MonoBehaviour
{
    public event Action<Vector3> JoystickMovedEvent;
    public event Action FingerTouchedEvent;
    public event Action FingerLiftedEvent;

    public void Move(Vector3 relative) { if(gameObject.activeInHierarchy) JoystickMovedEvent?.Invoke(relative); }
    public void Touch() { if(gameObject.activeInHierarchy) FingerTouchedEvent?.Invoke(); }
    public void Lift() { if(gameObject.activeInHierarchy) FingerLiftedEvent?.Invoke(); }
}
