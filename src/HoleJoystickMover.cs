/*
 * Moves the Hole on the same object each physics step, using the on-screen joystick while the
 * mouse button is held and the arrow keys.
 */
using TouchControlsKit;
using UnityEngine;

public class HoleJoystickMover : MonoBehaviour
{
    private Hole _hole;

    private void Awake()
    {
        _hole = GetComponent<Hole>();
    }

    private void FixedUpdate()
    {
        var joystickAxe = TCKInput.GetAxis("Joystick");

        if (Input.GetMouseButton(0))
        {
            float force = joystickAxe.magnitude;

            float maxForce = TCKInput.GetSensitivity("Joystick");
            // Below a tenth of the sensitivity is a dead zone, and the rest is rescaled to 0..1;
            // with sensitivity 1, a magnitude of 0.55 gives (0.55 - 0.1) / 0.9 = 0.5.
            float minForce = maxForce / 10;

            if (force > maxForce)
            {
                force = maxForce;
            }

            if (force < minForce)
            {
                force = 0;
            }
            else
            {
                force = (force - minForce) / (maxForce - minForce);
            }

            _hole.Move(joystickAxe, force);
        }

        // Each held key is a separate Move call, so holding two keys moves twice per step.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            _hole.Move(Vector2.left, 1);
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            _hole.Move(Vector2.right, 1);
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            _hole.Move(Vector2.up, 1);
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            _hole.Move(Vector2.down, 1);
        }
    }
}
