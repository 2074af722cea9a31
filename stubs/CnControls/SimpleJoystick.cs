// Stand-in for CnControls (the on-screen joystick package): the stick's direction and whether it is held.
using UnityEngine;

namespace CnControls
{
    public class SimpleJoystick : MonoBehaviour
    {
        public Vector2 delta;
        public bool used;
    }
}
