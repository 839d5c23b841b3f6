using UnityEngine;

public class StandaloneObject : MonoBehaviour {

	public int block_index;
	public bool npc;
	public Sprite img;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
