/*
 * Orbits a third-person camera around a target using mouse movement; the scroll wheel zooms and
 * the T key switches between the third- and first-person cameras. Each LateUpdate yaws
 * cameraTarget and pitches playerHead within limits, and copies that pitch onto the gun while the
 * gun is armed. It then places this object at the target's position minus the stored offset
 * rotated by the yaw and pitch, looking at the head. The offset is captured once in Start and Zoom
 * edits only its z component, so the scene's starting placement sets the default direction and
 * distance.
 */
using UnityEngine;

namespace pritatia.game
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// The object who's x and z axes the camera should revolve around
        /// </summary>
        public GameObject cameraTarget;
        /// <summary>
        /// Used for rotating vertically
        /// </summary>
        public GameObject playerHead;
        /// <summary>
        /// Used to align the gun with the camera firing point
        /// </summary>
        public GameObject gun;

        /// <summary>
        /// The distance between this object's transform and the camera target 
        /// </summary>
        private Vector3 offset;

        /// <summary>
        /// Third person camera, assigned in the editor
        /// </summary>
        [SerializeField]
        private Camera thirdPerson;
        /// <summary>
        /// First person camera, assigned in the editor
        /// </summary>
        [SerializeField]
        private Camera firstPersion;

        /// <summary>
        /// How quickly the camera should move around the target
        /// </summary>
        private float rotationSpeed = 5;
        /// <summary>
        /// How quickly the camera should zoom towards or away from its target
        /// </summary>
        private float zoomSpeed = 3.5f;

        /// <summary>
        /// Min distance the camera will be away from its target
        /// </summary>
        private float nearest = 9;
        /// <summary>
        /// Max distance the camera will be away from its target
        /// </summary>
        private float furthest = 20;

        /// <summary>
        /// Enables switching of third person to first person and vice versa
        /// </summary>
        private KeyCode switchCamera = KeyCode.T;

        // Use this for initialization
        private void Start()
        {
            // Locks and hides the cursor so mouse movement drives the camera instead of a pointer.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;


            // World-space offset from this object to the target at startup; every frame it is
            // rotated by the current yaw and pitch to place the camera.
            offset = cameraTarget.transform.position - transform.position;
        }

        // For late updates it becomes possible to include other camera movements based on mouse movement
        /// <summary>
        /// Moves the camera around speher
        /// </summary>
        private void LateUpdate()
        {
            // How much the mouse has moved on x and y axis
            float horizontal = Input.GetAxis("Mouse X") * rotationSpeed;
            // Mouse Y is negated, so pushing the mouse forward gives a negative x rotation of the
            // head.
            float vertical = -Input.GetAxis("Mouse Y") * rotationSpeed;

            // Rotate both camera target and the gun transform
            cameraTarget.transform.Rotate(0, horizontal, 0);

            playerHead.transform.Rotate(vertical, 0, 0);

            // Pitch is limited by clamping the quaternion's x component to between -0.2 and 0.5,
            // and z is zeroed to remove roll.
            Quaternion tempQuat = playerHead.transform.localRotation;
            // Clamp to prevent rotation above and below certain thresholds
            tempQuat.x = Mathf.Clamp(tempQuat.x, -0.2f, 0.5f);
            tempQuat.z = 0;
            playerHead.transform.localRotation = tempQuat;
            // Whenever the gun (which is a child of the camera target) is also rotated
            // (can be done better but it works)
            if (gun.GetComponent<Gun>().Armed)
                gun.transform.localRotation = playerHead.transform.localRotation;


            // Rotation of the camera target is on its y axis
            float camY = cameraTarget.transform.eulerAngles.y;
            // Reotation of the gun is on its x axis
            float upX = playerHead.transform.eulerAngles.x;

            // Create a quaternion to perpetuate these rotations
            Quaternion quat = Quaternion.Euler(upX, camY, 0);

            // Zoom only changes offset, so it has to run before the position is set below to take
            // effect this frame.
            Zoom();

            SwitchCamera();
            
            // Moves the camera to its chosen position and constantly points towards the cameraTarget
            transform.position = cameraTarget.transform.position - quat * offset;
            // The camera looks at the head rather than at cameraTarget, so the view follows the
            // head's pitch.
            transform.LookAt(playerHead.transform);
        }

        /// <summary>
        /// Enables switching between 3rd and 1st person camerasd
        /// </summary>
        private void SwitchCamera()
        {
            if (Input.GetKeyDown(switchCamera))
            {
                // The two cameras are flipped as a pair, so if exactly one is enabled before a
                // press, exactly one is enabled after it.
                if (thirdPerson.enabled)
                {
                    thirdPerson.enabled = false;
                    firstPersion.enabled = true;
                }
                else
                {
                    thirdPerson.enabled = true;
                    firstPersion.enabled = false;
                }
            }
        }

        /// <summary>
        /// Method to enable zooming in and out
        /// </summary>
        private void Zoom()
        {
            float mouseScroll = Input.GetAxis("Mouse ScrollWheel");
            // Each frame of scrolling moves offset.z by 0.2 * zoomSpeed = 0.7 units. This is
            // allowed only while the current distance is still above nearest (9) or below furthest
            // (20).
            float dist = Vector3.Distance(cameraTarget.transform.position, transform.position);

            // Scrolling up lowers offset.z, scrolling down raises it, and a frame with no scroll
            // leaves it unchanged.
            if (mouseScroll > 0)
            {
                if (dist > nearest)
                    offset.z -= 0.2f * zoomSpeed;
            }
            else if (mouseScroll < 0)
            {
                if (dist < furthest)
                    offset.z += 0.2f * zoomSpeed;
            }
        }
    }
}
