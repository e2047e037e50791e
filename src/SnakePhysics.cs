/*
 * Collects every HingeJoint on this object and its children once, at startup.
 */
using UnityEngine;

public class SnakePhysics : MonoBehaviour {

    HingeJoint[] segments;

	void Start () {
        segments = GetComponentsInChildren<HingeJoint>();
	}
	
	void FixedUpdate () {
		
	}

    void Update()
    {
    }
}
