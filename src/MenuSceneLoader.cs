/*
 * Creates the menu UI from its prefab when it wakes.
 */
using UnityEngine;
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
