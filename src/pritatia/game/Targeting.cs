/*
 * Relates a target point to the current line of fire, a segment set through UpdateLOF.
 * CalculatePointClosest projects the point onto that segment. As a side effect it records in
 * targetDir whether the point lies left or right of the line and above or below it, relative to
 * this transform. DistanceToClosestPoint uses those directions to sign its per-axis distances, and
 * MouseMoveConversions turns the same TargetDirection values into virtual-mouse moves.
 */
using UnityEngine;

namespace pritatia.game
{
    public class Targeting : MonoBehaviour
    {
        LineOfFire LOF;

        [SerializeField]
        TargetDirection targetDir;

        Vector3 currentClosest;

        [SerializeField]
        private GameObject indicatorPrefab;

        void Start()
        {
            // Until UpdateLOF is called the line is a single point at the origin, so every closest
            // point is the origin.
            LOF = new LineOfFire(Vector3.zero, Vector3.zero);
        }

        public void UpdateLOF(Vector3 lineStart, Vector3 lineEnd)
        {
            LOF.SetLine(lineStart, lineEnd);
        }

        /// <summary>
        /// Projects onto the segment and clamps to its ends. With start (0,0,0), end (0,0,10) and
        /// point (2,1,4), d is 4 and the result is (0,0,4); point (0,0,-3) gives d = -3 and returns
        /// the start. A zero-length line has a zero Direction, so d is 0 and the start is returned.
        /// </summary>
        public Vector3 CalculatePointClosest(Vector3 point)
        {
            Vector3 closestPoint;
            Vector3 pt = point - LOF.Start;
            float d = Vector3.Dot(LOF.Direction, pt);
            if (d <= 0) closestPoint = LOF.Start;
            else if (d >= LOF.Distance) closestPoint = LOF.End;
            else
                closestPoint = LOF.Start + d*LOF.Direction;

            //// Set Relative Direction
            targetDir.SetRelativeDirection(transform.forward, transform.up, point, closestPoint);
            return closestPoint;
        }

        public Vector3 DistanceToClosestPoint(Vector3 point, bool abs = true)
        {
            Vector3 closestPoint = CalculatePointClosest(point);
            // Per-axis gaps are taken as absolute values and then signed from targetDir: x turns
            // negative when Left, y when Down, and z always stays non-negative. Continuing (2,1,4)
            // against (0,0,4) with this transform facing +z gives Right and Up, so the result is
            // (2,1,0).
            Vector3 distance = new Vector3(Mathf.Abs(closestPoint.x - point.x),
                Mathf.Abs(closestPoint.y - point.y),
                Mathf.Abs(closestPoint.z - point.z));

            if (targetDir.XDir == RelativeDirX.Left)
                distance.x *= -1;

            if (targetDir.YDir == RelativeDirY.Down)
                distance.y *= -1;

            return distance;
        }

        #region Properties
        public TargetDirection TargetDir
        {
            get
            {
                return targetDir;
            }
        }
        #endregion

        #region Nested Classes
        /// <summary>
        /// A mutable struct held in a field, so SetLine called through LOF changes the stored line
        /// itself.
        /// </summary>
        private struct LineOfFire
        {
            private Vector3 start;
            private Vector3 end;

            public LineOfFire(Vector3 _start, Vector3 _end)
            {
                start = _start;
                end = _end;
            }
            public void SetLine(Vector3 _start, Vector3 _end)
            {
                start = _start;
                end = _end;
            }

            #region Properties
            public Vector3 Start
            {
                get
                {
                    return start;
                }
                set
                {
                    start = value;
                }
            }
            public Vector3 End
            {
                get
                {
                    return end;
                }
                set
                {
                    end = value;
                }
            }

            public Vector3 Direction
            {
                get
                {
                    return (end - start).normalized;
                }
            }

            public float Distance
            {
                get
                {
                    return Vector3.Distance(start, end);
                }
            }
            #endregion
        }

        [System.Serializable]
        public struct TargetDirection
        {
            [SerializeField]
            RelativeDirX xDir;
            [SerializeField]
            RelativeDirY yDir;

            /// <summary>
            /// The side test crosses forward with the offset from line to target and compares the
            /// result with up. Facing +z with offset (2,1,0), the cross is (-1,2,0) and its dot
            /// with up (0,1,0) is 2, so the point is Right. The vertical side compares heights
            /// directly, and equal values give NULL.
            /// </summary>
            public void SetRelativeDirection(Vector3 forward, Vector3 up, Vector3 targetPoint, Vector3 closestLinePoint)
            {
                Vector3 cross = Vector3.Cross(forward, targetPoint - closestLinePoint);

                float dot = Vector3.Dot(cross, up);
                if (dot > 0)
                    xDir = RelativeDirX.Right;
                else if (dot < 0)
                    xDir = RelativeDirX.Left;
                else
                    xDir = RelativeDirX.NULL;

                if (closestLinePoint.y < targetPoint.y)
                    yDir = RelativeDirY.Up;
                else if (closestLinePoint.y > targetPoint.y)
                    yDir = RelativeDirY.Down;
                else
                    yDir = RelativeDirY.NULL;
            }

            #region Properties
            public RelativeDirX XDir
            {
                get
                {
                    return xDir;
                }
                set
                {
                    xDir = value;
                }
            }

            public RelativeDirY YDir
            {
                get
                {
                    return yDir;
                }
                set
                {
                    yDir = value;
                }
            }
            #endregion
        }
        #endregion
    }
}
