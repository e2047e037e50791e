/*
 * The menu's pause panel. MenuOff closes it before a scene change: the game runs at normal speed
 * again and the panel is hidden.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public void MenuOff()
    {
        Time.timeScale = 1f;
        gameObject.SetActive(false);
    }
}
