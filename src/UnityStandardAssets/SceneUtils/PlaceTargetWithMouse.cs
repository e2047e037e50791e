using UnityEngine;

namespace UnityStandardAssets.SceneUtils
{
    /// <summary>
    /// On each left click, casts a ray from the main camera through the mouse, moves this object to
    /// the hit surface, pushed out along the surface normal, and passes its transform to a chosen
    /// object through SendMessage. Nothing happens when the ray hits no collider.
    /// </summary>
    public class PlaceTargetWithMouse : MonoBehaviour
    {
        // this script is used for placing the
        // target with a mouse click

        public GameObject setTargetOn;                              // The object to place the target cube on
        public float surfaceOffset = 1.5f;                          // Placement offset from the mouse click
        
        private void Update()
        {
            if (Input.GetMouseButtonDown(0) == false)             // If the mouse hasn't been clicked, exit Update
            {
                return;
            }

            // Camera.main needs a camera tagged MainCamera in the scene.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);        //these lines gets called so manipulation
            RaycastHit hit;                                                     //can be done with the mouse postion stuff
            if (Physics.Raycast(ray, out hit) == false)
            {
                return;
            }

            // Offset follows the surface normal: a hit at (0,0,0) on flat ground with offset 1.5
            // lands at (0,1.5,0).
            transform.position = hit.point + hit.normal*surfaceOffset;          //Where the object is placed and oper. factors
            if (setTargetOn != null)
            {
                // Calls any SetTarget method on that object's components, passing this transform.
                setTargetOn.SendMessage("SetTarget", transform); 
            }
        }
    }
}
