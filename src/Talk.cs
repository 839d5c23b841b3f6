using UnityEngine;
using System.Collections.Generic;

public class Talk : MonoBehaviour {

	public List<string> sayings;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public string SayRandom(){
		// The int overload excludes the upper bound, so every index can be picked. An empty list
		// throws.
		return sayings[Random.Range(0,sayings.Count)];
	}

}
