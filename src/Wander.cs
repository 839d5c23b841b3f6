/*
 * Moves a character forward along a slowly changing random heading. A coroutine picks a new target
 * heading at each interval, and Update turns toward it and drives the CharacterController. The
 * animator receives the resulting speed.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(CharacterController))]
public class Wander : MonoBehaviour {
	public float speed = 1.0f;
	public float directionChangeInterval = 1.0f;
	public float maxHeadingChange = 30.0f;
	public float current_speed;

	CharacterController controller;
	float heading;
	Vector3 targetRotation;
	
	Animator animator;

	public bool mounted = false;

	void Awake()
	{

		controller = GetComponent<CharacterController>();
		animator = GetComponentInChildren<Animator>();

		// Set random initial rotation
		heading = Random.Range(0, 360);
		transform.eulerAngles = new Vector3(0, heading, 0);

		// The heading loop runs for as long as this object lives, even while mounted.
		StartCoroutine(NewHeading());

	}

	void Update()
	{
		// While mounted, no movement or gravity change happens, but the heading still keeps
		// changing.
		if(mounted)
		   return;

		//check floor
		RaycastHit hit;
		Ray ray = new Ray(transform.position, -Vector3.up);

		// Movement happens only when there is ground within 1000 units below. Otherwise gravity is
		// switched off and the character stays put.
		if(Physics.Raycast(ray, out hit , 1000f)){
			GetComponent<Rigidbody>().useGravity = true;
		// The interval value also sets the turn rate.
		transform.eulerAngles = Vector3.Slerp(transform.eulerAngles, targetRotation, Time.deltaTime * directionChangeInterval);
		Vector3 forward = transform.TransformDirection(Vector3.forward);
				// SimpleMove treats speed as units per second and applies gravity itself.
				controller.SimpleMove(forward * speed);
				current_speed = controller.velocity.magnitude;
				animator.SetFloat ("speed", current_speed);

		}else{
			GetComponent<Rigidbody>().useGravity = false;
		}
	}

	IEnumerator NewHeading ()
	{
		while (true) {
			NewHeadingRoutine();
			yield return new WaitForSeconds(directionChangeInterval);
		}
	}
	
	void NewHeadingRoutine ()
	{
		// Clamping instead of wrapping keeps the heading inside 0 to 360. With heading 10 and
		// change 30, the next heading falls between 0 and 40.
		var floor = Mathf.Clamp(heading - maxHeadingChange, 0, 360);
		var ceil  = Mathf.Clamp(heading + maxHeadingChange, 0, 360);
		heading = Random.Range(floor, ceil);
		targetRotation = new Vector3(0, heading, 0);
	}

}
