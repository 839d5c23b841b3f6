/*
 * Lets the player nudge one of two aim cubes with the keypad and page keys, one unit per press.
 * MyBuilder.instance.aim_stage picks which cube listens, and each move is copied into MyBuilder's
 * matching aim point.
 */
using UnityEngine;

public class AimCube : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // && binds tighter than ||, so stage 1 moves only "aim1" and stage 2 moves only "aim2";
        // any other stage moves neither cube.
        if (MyBuilder.instance.aim_stage == 1 && gameObject.name == "aim1"
            ||
            MyBuilder.instance.aim_stage == 2 && gameObject.name == "aim2")
        {
            if (Input.GetKeyDown(KeyCode.PageUp))
            {
                transform.position += Vector3.up;
                UpdateAimPos();
            }

            if (Input.GetKeyDown(KeyCode.PageDown))
            {
                transform.position -= Vector3.up;
                UpdateAimPos();
            }

            if (Input.GetKeyDown(KeyCode.Keypad6))
            {
                transform.position += Vector3.right;
                UpdateAimPos();
            }

            if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                transform.position -= Vector3.right;
                UpdateAimPos();
            }

            if (Input.GetKeyDown(KeyCode.Keypad8))
            {
                transform.position += Vector3.forward;
                UpdateAimPos();
            }

            if (Input.GetKeyDown(KeyCode.Keypad2))
            {
                transform.position -= Vector3.forward;
                UpdateAimPos();
            }

        }
    }

    /// <summary>
    /// A cube's center sits half a unit inside its block, so subtracting 0.5 gives the block
    /// corner: a cube at (3.5, 1.5, 2.5) stores (3, 1, 2).
    /// </summary>
    void UpdateAimPos ()
    {
        if (gameObject.name == "aim1")
        {
            MyBuilder.instance.aim1.Set(
            transform.position.x - 0.5f,
            transform.position.y - 0.5f,
            transform.position.z - 0.5f);
        }

        if (gameObject.name == "aim2")
        {
            MyBuilder.instance.aim2.Set(
            transform.position.x - 0.5f,
            transform.position.y - 0.5f,
            transform.position.z - 0.5f);
        }



    }
}
