/*
 * Moves the player's character from joystick or WASD input on each physics step and turns it to
 * face the aiming joystick. Outside InGame the body is held still, but aiming still updates.
 */
using UnityEngine;
using CnControls;

public class PlayerMovement : MonoBehaviour
{
    public float speed = 2f;

    private Rigidbody2D rb;

    private SimpleJoystick movementJoy;

    private SimpleJoystick aimingJoy;

    private float rot;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        movementJoy = GameController.instance.movementJoy;
        aimingJoy = GameController.instance.aimingJoy;
    }

    public void FixedUpdate()
    {
        if (GameController.instance.gameState == GameController.GameState.InGame)
        {
            Movement();
        }
        else
        {
            rb.velocity = Vector2.zero;
        }

        Aiming();
    }

    private void Movement()
    {
        Vector3 vector = Vector3.zero;

        if (GameController.instance.isMobile)
        {
            vector = movementJoy.delta;
        }
        else
        {
            // If both keys of a pair are held, the later check wins: S over W and D over A.
            if (Input.GetKey(KeyCode.W))
            {
                vector.y = 1f;
            }

            if (Input.GetKey(KeyCode.S))
            {
                vector.y = -1f;
            }

            if (Input.GetKey(KeyCode.A))
            {
                vector.x = -1f;
            }

            if (Input.GetKey(KeyCode.D))
            {
                vector.x = 1f;
            }

            if (!Input.GetKey(KeyCode.W) && !Input.GetKey(KeyCode.S))
            {
                vector.y = 0f;
            }

            if (!Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D))
            {
                vector.x = 0f;
            }
        }

        // Normalizing makes diagonals as fast as straight moves. It also lifts any small joystick
        // tilt to full speed.
        vector.Normalize();
        rb.velocity = vector * speed;
    }

    private void Aiming()
    {
        // Same angle formula as the bots; a zero joystick delta gives atan2(0, 0) = 0, so the body
        // settles at 270.
        rot = Mathf.Atan2(aimingJoy.delta.y, aimingJoy.delta.x) * Mathf.Rad2Deg;
        rot += 90f;
        rb.rotation = 180f + rot;
    }
}
