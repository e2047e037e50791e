/*
 * A simulated mouse for the companion. MouseMoveConversions turns left/right and up/down
 * directions into negative, positive or no movement. VirtualMouse accumulates per-axis speeds into
 * axes clamped to ±15. UpdateVisual then moves an on-screen marker by those axes while keeping it
 * inside a circle, so the axes act as a velocity for the marker rather than a position.
 */
using UnityEngine;

namespace pritatia.game
{
    public class MouseMoveConversions
    {
        /// <summary>
        /// Left maps to Neg and Right to Pos; anything else becomes NULL.
        /// </summary>
        public static vMouseMove Convert(RelativeDirX dirX)
        {
            if (dirX == RelativeDirX.Left)
                return vMouseMove.Neg;
            else if (dirX == RelativeDirX.Right)
                return vMouseMove.Pos;
            else
                return vMouseMove.NULL;
        }

        public static vMouseMove Convert(RelativeDirY dirY)
        {
            if (dirY == RelativeDirY.Down)
                return vMouseMove.Neg;
            else if (dirY == RelativeDirY.Up)
                return vMouseMove.Pos;
            else
                return vMouseMove.NULL;
        }
    }

    public class VirtualMouse
    {
        struct MouseMarker
        {
            private const float borderRadius = 65;
            private const float speed = 5;
            GameObject markerObject;

            /// <summary>
            /// Moves the marker by 5 times the axes in local space, then pulls it back onto a
            /// radius-65 circle if it is outside. Axes (15, 0) move it 75 units, so from the centre
            /// it ends at (65, 0). Writing back a Vector2 also sets the local z to 0.
            /// </summary>
            public void Update(Vector2 _mouseAxes)
            {
                markerObject.transform.localPosition += (Vector3)_mouseAxes * speed;

                Vector2 pos = markerObject.transform.localPosition;
                float tempMag = pos.magnitude;
                if (borderRadius < tempMag)
                {
                    Vector2 dir = pos / tempMag;
                    pos = dir * borderRadius;
                }

                markerObject.transform.localPosition = pos;
            }

            public GameObject MarkerObject
            {
                get
                {
                    return markerObject;
                }
                set
                {
                    markerObject = value;
                }
            }
        }

        private const float threshold = 15;
        private const float sensitivity = 0.1f;

        private MouseMarker marker;
        private Vector2 mouseAxes = Vector2.zero;

        private float minMouseSpeed = 0.005f;
        private float maxMouseSpeed = 0.045f;

        vMouseMove[] previousMove = new vMouseMove[] { vMouseMove.NULL, vMouseMove.NULL };

        #region Constructors
        public VirtualMouse()
        {
            
        }
        /// <summary>
        /// In group training no marker object is assigned, so the visual stays unset.
        /// </summary>
        public VirtualMouse(GameObject _mouseVisual)
        {
            if (!NEAT.Global.GroupTraining)
            {
                marker.MarkerObject = _mouseVisual;
            }
        }
        #endregion
        #region Methods
        public void UpdateVisual()
        {
            marker.Update(mouseAxes);
        }

        /// <summary>
        /// A NULL axis is zeroed at once, and if both are NULL the call ends there. Otherwise each
        /// moving axis gains its speed times 0.1, negated for Neg, and keeps accumulating across
        /// calls. With moveSpeed (2, 1), x Pos and y Neg from rest, the axes become (0.2, -0.1);
        /// after 75 such calls x reaches 15 and is held there.
        /// </summary>
        public void MoveMouse(vMouseMove _x, vMouseMove _y, bool hurry, Vector2 moveSpeed)
        {
            int nullCounter = 0;
            if (_x == vMouseMove.NULL)
            {
                mouseAxes.x = 0;
                nullCounter++;
            }
            if (_y == vMouseMove.NULL)
            {
                mouseAxes.y = 0;
                nullCounter++;
            }

            if (nullCounter == 2)
            {
                Debug.Log("No mouse movement in this fram");
                return;
            }

            float currentSpeedX = moveSpeed.x;
            float currentSpeedY = moveSpeed.y;

            if (_x == vMouseMove.Neg)
                currentSpeedX *= -1;
            if (_y == vMouseMove.Neg)
                currentSpeedY *= -1;

            if (_x != vMouseMove.NULL)
            {
                mouseAxes.x += currentSpeedX * sensitivity;
            }
            if (_y != vMouseMove.NULL)
            {
                mouseAxes.y += currentSpeedY * sensitivity;
            }

            ////// Clamping
            if (Mathf.Abs(mouseAxes.x) >= threshold)
            {
                Debug.Log("OVER THRESHOLD X");
                mouseAxes.x = Mathf.Sign(mouseAxes.x) * threshold;
            }
            if (Mathf.Abs(mouseAxes.y) >= threshold)
            {
                Debug.Log("OVER THRESHOLD Y");
                mouseAxes.y = Mathf.Sign(mouseAxes.y) * threshold;
            }
        }

        /// <summary>
        /// Adds the signed speeds directly, without the NULL resets of the other overload, and
        /// clamps each axis to ±15 the same way.
        /// </summary>
        public void MoveMouse(Vector2 moveSpeed)
        { 
            mouseAxes.x += moveSpeed.x * sensitivity;
            mouseAxes.y += moveSpeed.y * sensitivity;

            ////// Clamping
            if (Mathf.Abs(mouseAxes.x) > threshold)
            {
                Debug.Log("OVER THRESHOLD X");
                mouseAxes.x = Mathf.Sign(mouseAxes.x) * threshold;
            }
            if (Mathf.Abs(mouseAxes.y) > threshold)
            {
                Debug.Log("OVER THRESHOLD Y");
                mouseAxes.y = Mathf.Sign(mouseAxes.y) * threshold;
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Setting Axes bypasses the ±15 clamp.
        /// </summary>
        public Vector2 Axes
        {
            get
            {
                return mouseAxes;
            }
            set
            {
                mouseAxes = value;
            }
        }
        #endregion
    }
}
