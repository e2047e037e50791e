/*
 * Cycles through a fixed list of camera objects so that exactly one is active, and shows the
 * active object's name in a UI text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSwitch : MonoBehaviour
{
	public GameObject[] objects;                        // To handle multiple cameras
	public Text text;                                   // To change camera name

	private int m_CurrentActiveObject;

	private void OnEnable()
	{
		// The index starts at 0, so the label first shows objects[0]'s name, whichever object is
		// actually active.
		text.text = objects[m_CurrentActiveObject].name;
	}

	public void NextCamera()                            // Enables next camera, disables previous
	{
		// Wraps to the start: with 3 objects and index 2, the next index is 0.
		int nextactiveobject = m_CurrentActiveObject + 1 >= objects.Length ? 0 : m_CurrentActiveObject + 1;

		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].SetActive(i == nextactiveobject);
		}

		m_CurrentActiveObject = nextactiveobject;
		text.text = objects[m_CurrentActiveObject].name;
	}
}
