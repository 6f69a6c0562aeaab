// Stand-in for the CN Controls joystick (CNJoystick): it takes a finger that the host moves,
// touches or lifts on it in its own Update of the next frame, and raises its events there.
// An inactive joystick ignores fingers.
using System;
using UnityEngine;

public class CNJoystick : MonoBehaviour
{
    public event Action<Vector3> JoystickMovedEvent;
    public event Action FingerTouchedEvent;
    public event Action FingerLiftedEvent;

    private Action fingers;

    public void Move(Vector3 relative) { if(gameObject.activeInHierarchy) fingers += () => JoystickMovedEvent?.Invoke(relative); }
    public void Touch() { if(gameObject.activeInHierarchy) fingers += () => FingerTouchedEvent?.Invoke(); }
    public void Lift() { if(gameObject.activeInHierarchy) fingers += () => FingerLiftedEvent?.Invoke(); }

    void Update()
    {
        Action taken = fingers;
        fingers = null;
        taken?.Invoke();
    }
}
