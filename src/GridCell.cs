/*
 * Component placed on each grid cell; it has no behaviour of its own.
 */
using UnityEngine;

public class GridCell : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
