/*
 * Exposes the latest pointer-drag movement through a static instance for other code to poll. The
 * value is zeroed on press and on release. While the pointer is held, it keeps the last drag delta
 * until the next drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchArea : MonoBehaviour , IPointerDownHandler , IDragHandler , IPointerUpHandler{
	
	public Vector2 delta_pos;
	public static TouchArea instance;

	// Use this for initialization
	void Start () {
	
		instance = this;

	}

	public void OnPointerDown(PointerEventData data){

		delta_pos = Vector2.zero;

	}

	public void OnDrag(PointerEventData data){

		delta_pos = data.delta;

	}

	public void OnPointerUp(PointerEventData data){

		delta_pos = Vector2.zero;

	}

}
