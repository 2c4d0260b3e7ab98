/*
 * Handles the vaulting pole's physics contacts. On each new contact it spawns a puff and plays a
 * hit sound whose volume depends on whether the pole is hinged. Depending on where the pole
 * struck, it either kills the character or makes the character let go of the pole. While the
 * character is repositioning the pole, hitting the current platform after a delay is fatal.
 * Sustained contact with a platform's side or a jump pad from below is also fatal. Each collision
 * flags the next FixedUpdate to cast one ray along the pole.
 */
using UnityEngine;

public class Pole : MonoBehaviour {

    public GameObject[] colliders;
    public Transform mark1, mark2, mark3, mark4;
    public Transform endPole;

    public PhysicsMaterial2D pole1;
    public PhysicsMaterial2D pole2;

    public int timer = 0;

    /// <summary>
    /// Set by OnCollisionEnter2D and cleared after one raycast, so the cast runs once, in the fixed
    /// step after a contact.
    /// </summary>
    private bool checkCollision;

    // Use this for initialization
    void Start()
    {
    }

    void FixedUpdate()
    {
        // to raycast the angle of the pole when it collides with something
        if (checkCollision)
        {
            // The z rotation is turned into a unit vector along the pole: (-sin, cos) is the local
            // up axis, so 0° points straight up and 90° points left, (-1, 0).
            float angle = transform.rotation.eulerAngles.z;

            while (angle > 360)
            {
                angle -= 360;
            }

            angle = angle * Mathf.PI / 180;

            // make v3 with angle
            Vector3 direction3 = new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle), 0);

            // The ray reaches 4.7 units from the pole's pivot and tests only the character's
            // ground layers.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, direction3, 4.7f, GameController.instance.character.groundCollisionMask);

            checkCollision = false;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        checkCollision = true;

        GameObject other = collision.gameObject;

        if (GameController.instance.character.poleRepositionning == true)
        {
            // Only the platform at the current platformNumber counts, and only once
            // poleRepositionTimer is past 8, which leaves the first steps of repositioning free.
            if (other == GameController.instance.platforms[GameController.instance.platformNumber].go)
            {
                if (GameController.instance.character.poleRepositionTimer > 8)
                {
                    GameController.instance.character.die("died from colliding pole in the air", Character.DEATH_TYPE.GENERIC);
                }
            }
        }
        else
        {
            // A circle of radius 0.22 at the pole end tells whether the tip itself is touching
            // ground.
            bool colliding = Physics2D.OverlapCircle(endPole.transform.position, 0.22f, GameController.instance.character.groundCollisionMask);
            Character character = GameController.instance.character;

            // when the pole's end is colliding with something & the character is still on the ground
            // fix so when pole hits corner instead of edge sideways: disable pole key
            if (colliding)
            {
                // Applies only while the tip is behind the character and the character's deadTimer
                // is zero.
                if (endPole.transform.position.x < character.transform.position.x && character.deadTimer == 0)
                {
                    for (int i = 0; i < collision.contacts.Length; i++)
                    {
                        Vector2 point = collision.contacts[i].point;

                        Vector2 diff = point - (Vector2)endPole.transform.position;

                        // A contact more than 0.5 units from the tip means the pole is touching a
                        // corner along its length instead of planting at its end. The character
                        // drops the pole and gets its forward speed back, and the pole is turned
                        // 40 degrees back to clear the corner. The loop stops at the first such
                        // contact, so this happens once per collision.
                        if (diff.magnitude > 0.5f)
                        {
                            // pole hits platform - end corner instead of side
                            Debug.Log("pole 2 touches: end + corner of platform");
                            character.holding = false;
                            character.setPoleCollision(false);
                            character.GetComponent<Rigidbody2D>().velocity = new Vector2(character.speed, character.GetComponent<Rigidbody2D>().velocity.y);
                            character.allowNotMovingTimer = 1;

                            float angle = transform.rotation.eulerAngles.z;
                            angle -= 40;
                            Quaternion q = Quaternion.Euler(new Vector3(0, 0, angle));
                            this.transform.rotation = q;
                            break;
                        }
                    }
                }
            }
        }

        // The puff sits at the first contact point; contacts[0] is read for every collision,
        // whichever branch ran above.
        Vector3 point1 = collision.contacts[0].point;
        GameController.instance.character.startPolePuff(point1);

        // pole hit surface - sfx
        if (!GameController.instance.character.poleRepositionning)
        {
            if (collision.relativeVelocity.magnitude > 6)
            {
                // Random.Range with integer arguments excludes the upper bound, so rnd is 0 or 1
                // and exactly one of the two soft clips plays.
                int rnd = Random.Range(0, 2);
                // With the hinge disabled the pole is loose and the hit plays at 0.9; while it is
                // hinged the hit is much quieter, at 0.16 or 0.32.
                if (!GetComponent<Rigidbody2D>().GetComponent<HingeJoint2D>().enabled)
                {
                    if (rnd == 0)
                    {
                        SoundManager.instance.playSound(SoundManager.instance.poleSoft1AudioClip, 0.9f, false);
                    }
                    if (rnd == 1)
                    {
                        SoundManager.instance.playSound(SoundManager.instance.poleSoft2AudioClip, 0.9f, false);
                    }
                }
                else
                {
                    if (rnd == 0)
                    {
                        SoundManager.instance.playSound(SoundManager.instance.poleSoft1AudioClip, 0.16f, false);
                    }
                    if (rnd == 1)
                    {
                        SoundManager.instance.playSound(SoundManager.instance.poleSoft2AudioClip, 0.32f, false);
                    }
                }
            }
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {

        GameObject other = collision.gameObject;

        if (other.tag == "platform")     // death when pole hits side of platform
        {
            // Death needs all of these: the pole end more than 0.05 below the platform's origin,
            // the platform being the current one, the end ahead of the character, and the
            // character in the NON_FUNCTIONAL state.
            if (endPole.transform.position.y < other.transform.position.y - 0.05f && collision.gameObject == GameController.instance.platforms[GameController.instance.platformNumber].go)
            {
                if (endPole.transform.position.x > GameController.instance.character.transform.position.x)
                {
                    if (GameController.instance.character.state == Character.STATE.NON_FUNCTIONAL)
                    {
                        GameController.instance.character.die("died from pole touching side of platform", Character.DEATH_TYPE.TRIPPING);
                    }
                }
            }
        }

        if (other.tag == "jump pad")
        {
            // Touching a jump pad is fatal only while the character is below the pad's origin.
            if (GameController.instance.character.transform.position.y < other.transform.position.y)
            {
                GameController.instance.character.die("died from pole touching jump pad", Character.DEATH_TYPE.TRIPPING);
            }
        }
    }
}
