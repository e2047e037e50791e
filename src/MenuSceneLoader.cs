/*
 * Two startup helpers: one adds an EventSystem prefab only if none exists once the first frame has
 * ended, and the other creates the menu UI from its prefab when it wakes.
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

public class MenuSceneLoader : MonoBehaviour {          // Used to create the Menu at RT for a scene

    public GameObject menuUI;

    /// <summary>
    /// Each loader instance creates one menu copy in Awake and keeps it here.
    /// </summary>
    private GameObject m_Go;                            // Used to hold the Menu UI Prefab instance

    private void Awake()
    {
        //instantiates the MenuUI prefab if not already present instance
        if (m_Go == null)
            m_Go = Instantiate(menuUI);
    }

}
