using UnityEngine;
using System.Collections.Generic;

public class SingleBlocks : MonoBehaviour {
	
	public List<Mesh> meshes;

	public static SingleBlocks instance;

	// Use this for initialization
	void Start () {

		instance = this;

	}
	
	// Update is called once per frame
	void Update () {
		
	}
		


}
