/*
 * Adds an EventSystem prefab only if none exists once the first frame has ended.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
public class EventSystemChecker : MonoBehaviour {				// Used to ensure there is an Event System in the scene

    public GameObject eventSystem;					// and creates one if not

    IEnumerator Start ()
    {
        // Waiting until the frame ends lets objects created during Awake, such as the menu, exist
        // before the scene is searched.
        yield return new WaitForEndOfFrame(); 
		if (!FindObjectOfType<EventSystem>()) {			//checks the scene

            Instantiate(eventSystem);
		}			                                    //if not, creates one
	}
}
