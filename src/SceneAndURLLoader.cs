/*
 * Switches scenes after turning off the PauseMenu found among this object's children, and opens
 * web addresses.
 */
using UnityEngine;

public class SceneAndURLLoader : MonoBehaviour {        // Used to manage scene changes

    private PauseMenu m_PauseMenu;

    private void Awake()
    {
        // Looked up once; SceneLoad needs a PauseMenu child to exist.
        m_PauseMenu= GetComponentInChildren<PauseMenu>();
        
    }

    public void SceneLoad(string sceneName)
    {
        m_PauseMenu.MenuOff();
        Application.LoadLevel(sceneName);
    }

    public void LoadURL(string url)             //Openning a URL
    {
        Application.OpenURL(url);
    }
}
