/*
 * While the aiming joystick is in use, plays "Attack" on a randomly chosen hand every 0.3 seconds
 * of held input. attackTimer only advances while the stick is used, so releasing it pauses the
 * count rather than resetting it.
 */
using UnityEngine;

public class PlayerAttack : MonoBehaviour
{
    private Animator leftHandAnim;
    private Animator rightHandAnim;
    private CnControls.SimpleJoystick aimingJoy;
    private PlayerParams playerParams;
    private float attackTimer;

    private void Start()
    {
        playerParams = GetComponent<PlayerParams>();
        aimingJoy = GameController.instance.aimingJoy;
        leftHandAnim = playerParams.leftHand.GetComponent<Animator>();
        rightHandAnim = playerParams.rightHand.GetComponent<Animator>();
    }

    private void Update()
    {
        if (aimingJoy.used)
        {
            attackTimer += Time.deltaTime;

            if (attackTimer > 0.3f)
            {
                attackTimer = 0f;
                if (Random.Range(0, 2) == 0)
                {
                    leftHandAnim.Play("Attack");
                }
                else
                {
                    rightHandAnim.Play("Attack");
                }
            }
        }
    }
}
