using UnityEngine;

/// <summary>
/// The player's first-person controller: drags on the touch area turn the body (yaw) and the camera
/// (pitch), the axes walk, and m_Jump makes one jump. It acts only while the game runs.
/// </summary>
[RequireComponent (typeof(CharacterController))]
public class FPController : MonoBehaviour {

	public Transform camera_transform;
	public float walk_speed = 4f;
	public float jump_speed = 5f;
	public float gravity = 9.81f;
	public float sensitivity = 0.5f;

	public bool m_Jump;
	public Quaternion m_CharacterTargetRot = Quaternion.identity;
	public Quaternion m_CameraTargetRot = Quaternion.identity;

	CharacterController controller;
	float fall_speed;

	void Awake () {
		controller = GetComponent<CharacterController>();
	}

	void Update () {
		if (GlobalVars.gamestate != GlobalVars.GAME_RUNNING)
			return;

		Vector2 delta = TouchArea.instance.delta_pos;
		m_CharacterTargetRot *= Quaternion.Euler(0f, delta.x * sensitivity, 0f);
		m_CameraTargetRot *= Quaternion.Euler(-delta.y * sensitivity, 0f, 0f);
		transform.localRotation = m_CharacterTargetRot;
		camera_transform.localRotation = m_CameraTargetRot;

		if (controller.isGrounded)
			fall_speed = 0f;
		if (m_Jump) {
			fall_speed = jump_speed;
			m_Jump = false;
		}
		fall_speed -= gravity * Time.deltaTime;

		Vector3 move = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal");
		controller.Move((move * walk_speed + Vector3.up * fall_speed) * Time.deltaTime);
	}
}
