/*
 * Reloads the currently loaded scene asynchronously whenever this UI element receives a pointer
 * click from the EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelReset : MonoBehaviour, IPointerClickHandler {

    public void OnPointerClick(PointerEventData data)  //called when the button is clicked
    {
        Application.LoadLevelAsync(Application.loadedLevelName); //reloads the scene that is currently loaded
    }

    void Update()
    {
        
    }
}
