/*
 * Produces the sensor readings that the companion's network uses. Initialise picks a structure.
 * Raycast sizes hits from the given count and can split the rays into an enemy half and a terrain
 * half. Any other structure sizes hits from Global.SensorCount, casts only against terrain, and
 * fills enemies from child Slice components. After Initialise, Update sweeps rays across an arc or
 * full circle each frame, stores hit distances (0 for a miss), places one debug line per ray, and
 * in Mixed mode copies slice enemy distances. Closest picks the nearest entry from a list assigned
 * through EnemyTransforms.
 */
using UnityEngine;
using pritatia.NEAT;
using System.Linq;
using System.Collections.Generic;

namespace pritatia.game
{
    /// <summary>
    /// Gets distance for a raycast based data set and stored enemy transforms or enemy distances (either/or or both).
    /// </summary>
    public class CompanionSensory : MonoBehaviour
    {
        /// <summary>
        /// Arc sweeps arcAngle from the companion, CameraArc sweeps the same arc from arcOrigin and
        /// starts its debug lines there, and Full sweeps 360 degrees from the companion.
        /// </summary>
        public enum SensoryType
        {
            Arc,
            CameraArc,
            Full
        }

        /// <summary>
        /// The default value is the first member, Arc.
        /// </summary>
        public SensoryType sensoryType = new SensoryType();
        private SensoryStructure structure;
        /// <summary>
        /// Layers for an undivided sweep; NewInitialise replaces them with terrainMask.
        /// </summary>
        public LayerMask mask;
        public LayerMask enemyMask;
        public LayerMask terrainMask;
        public Color lineColour;
        public Color lineColour2;
        /// <summary>
        /// When true, DoubleSweep writes enemy-layer distances into the first half of hits and
        /// terrain distances into the second half.
        /// </summary>
        public bool dividedSensory;
        /// <summary>
        /// Update does nothing until Initialise has run.
        /// </summary>
        private bool initialised;
        /// <summary>
        /// Every MeshRenderer under this object; SetVisuals turns them on or off together with
        /// raysParent.
        /// </summary>
        private MeshRenderer[] sliceRenderers;


        public bool showVisuals = true;
        public GameObject raysParent;
        private List<GameObject> visuals = new List<GameObject>();
        /// <summary>
        /// Distance from the companion to each ray's hit point, or 0 when nothing was hit within
        /// castDistance.
        /// </summary>
        public float[] hits;
        /// <summary>
        /// One value per child Slice, in GetComponentsInChildren order, refreshed each frame in
        /// Mixed mode.
        /// </summary>
        public float[] enemies;

        RaycastHit hit;

        public CompanionNEAT companion;
        public Transform cameraTransform;
        public Transform arcOrigin;
        private Transform comTransform;

        List<Transform> enemyTransforms = new List<Transform>();
        private Slice[] slices;


        #region Angle and segment debug info
        /// <summary>
        /// The angles are in degrees, fed to Quaternion.Euler. segments is only a default, replaced
        /// in Initialise, and castDistance is the ray length.
        /// </summary>
        private int arcAngle = 200;
        private int fullAngle = 360;
        private int segments = 5;
        private float castDistance = 1000;
        #endregion
        void Start()
        {
            // Cached here for Arc and Full sweeps, which run from the companion's transform.
            this.comTransform = companion.transform;
        }

        #region Initialise functions
        /// <summary>
        /// Calls the raycast or hybrid function, as well as get renderers for conditional visuals
        /// </summary>
        public void Initialise(int sensorInputCount, bool divided = false, SensoryStructure _structure = SensoryStructure.Raycast)
        {
            this.structure = _structure;
            // Collected once; SetVisuals later toggles exactly these renderers.
            this.sliceRenderers = this.GetComponentsInChildren<MeshRenderer>();

            // Only Raycast uses the given count; every other structure goes through NewInitialise.
            switch (this.structure)
            {
                case SensoryStructure.Raycast:
                    OldInitialise(sensorInputCount, divided);
                    break;
                default:
                    NewInitialise(sensorInputCount);
                    break;
            }

            this.initialised = true;
        }
        private void NewInitialise(int sensorInputCount)
        {
            // Enemies are read from slices in this mode, so the rays test terrain only and are
            // never split.
            this.mask = this.terrainMask;
            this.dividedSensory = false;

            // If Global.SensorCount is 0, hits is empty and Update skips raycasting, which keeps
            // Sweep from dividing by zero segments.
            this.segments = Global.SensorCount;
            this.hits = new float[segments];

            this.slices = this.GetComponentsInChildren<Slice>();
            // Sized to the slice count so EnemySensory can index enemies and slices in step.
            this.enemies = new float[slices.Length];

            InitialiseVisuals();
        }
        private void OldInitialise(int sensorInputCount, bool divided)
        {
            this.segments = sensorInputCount;
            this.dividedSensory = divided;
            this.hits = new float[segments];

            InitialiseVisuals();
        }
        /// <summary>
        /// Creates one line per ray, parented under raysParent. In divided mode it makes two groups
        /// of segments/2 lines: enemy lines in lineColour, then terrain lines in lineColour2. For
        /// example, 7 segments gives 3+3 lines.
        /// </summary>
        private void InitialiseVisuals()
        {
            if (this.dividedSensory == false)
            {
                for (int i = 0; i < this.segments; i++)
                {
                    GameObject Line = Lines.CreateLine(Vector3.zero, Vector3.zero, this.lineColour, this.lineColour.a, 0.2f);
                    Line.name = "SensorLine_" + i;
                    Line.transform.parent = this.raysParent.transform;
                    this.visuals.Add(Line);
                }
            }
            else
            {
                string panelName = "EnemySensorLine_";
                Color col = this.lineColour;
                for (int j = 0; j < 2; j++)
                {
                    for (int i = 0; i < this.segments / 2; i++)
                    {
                        GameObject Line = Lines.CreateLine(Vector3.zero, Vector3.zero, col, col.a, 0.2f);
                        Line.name = panelName + i;
                        Line.transform.parent = this.raysParent.transform;
                        this.visuals.Add(Line);
                    }
                    panelName = "TerrainSensorLine_";
                    col = this.lineColour2;
                }
            }
            // Visuals are hidden during group training and play, but the lines still exist and are
            // still positioned each sweep.
            if (Global.GroupTraining || ProjectGlobals.playGame)
            {
                showVisuals = false;
                SetVisuals();
            }
        }
        #endregion

        #region Sweeps and data collection
        /// <summary>
        /// casts [length of angle] / [segments] segments, at an [angle] spread out from the calling [origin].
        /// stores the position as a data point and creates a debug line from the [origin] to that point .
        /// </summary>
        private void Sweep(Transform origin, int angle)
        {
            Vector3 origPos = origin.position;
            Vector3 rayPoint = Vector3.zero;
            
            // Integer division gives the step: 200/5 = 40. Arc types shift by half a step so rays
            // sit in the centre of each bin: start (int)(-100+20) = -80 and end 120, giving rays
            // at -80, -40, 0, 40 and 80. Full with 5 rays uses step 72 and no offset, giving -180,
            // -108, -36, 36 and 108.
            int segAngle = angle / this.segments;
            float segOffset = 0;
            
            if (this.sensoryType == SensoryType.Arc || this.sensoryType == SensoryType.CameraArc)
            {
                segOffset = segAngle * 0.5f;
            }

            // starting angle
            int startAngle = (int)((-angle * 0.5f) + segOffset);
            int endAngle = (int)((angle * 0.5f) + segOffset);

            int i = 0;

            for (int y = startAngle; y < endAngle; y += segAngle)
            {
                // Rounding can produce one ray too many. With 6 segments on a 200 degree arc the
                // step is 33, giving angles -83 through 115, which is 7 values, so the loop stops
                // once hits is full.
                if (i >= this.hits.Length)
                {
                    break;
                }

                // Rotates the origin's forward direction about the vertical axis by y degrees and
                // extends it to castDistance.
                rayPoint = origPos + (Quaternion.Euler(0, y, 0) * origin.transform.forward).normalized * castDistance;

                // A hit stores the distance measured from the companion, not from the origin, and
                // ends the debug line at the hit. A miss stores 0 and draws the full-length ray.
                if (Physics.Linecast(origPos, rayPoint, out this.hit, this.mask))
                {
                    SetHitData(hit.point, i);
                    SetLineData(hit.point, i);

                }
                else
                {
                    SetNullHitData(i);
                    SetLineData(rayPoint, i);
                }

                i += 1;
            }
        }


        private void DoubleSweep(Transform origin, int angle)
        {
            Vector3 origPos = origin.position;
            Vector3 rayPoint = Vector3.zero;

            // Each half gets segments/2 rays on the same angles. For example, 10 segments over 200
            // degrees gives a step of 40, with enemyMask writing indices 0-4 and terrainMask
            // writing 5-9. With an odd count the last hits entry is never written.
            int segAngle = angle / (this.segments / 2);
            float segOffset = 0;

            if (this.sensoryType == SensoryType.Arc || this.sensoryType == SensoryType.CameraArc)
            {
                segOffset = segAngle * 0.5f;
            }

            // starting angle
            int startAngle = (int)((-angle * 0.5f) + segOffset);
            int endAngle = (int)((angle * 0.5f) + segOffset);


            int i = 0;
            LayerMask temp = this.enemyMask;

            for (int j = 0; j < 2; j++)
            {
                for (int y = startAngle; y < endAngle; y += segAngle)
                {
                    // Stops each pass once its half is full, so the terrain pass continues from
                    // where the enemy pass ended.
                    if (i >= (j + 1) * (this.segments / 2))
                    {
                        break;
                    }
                    rayPoint = origPos + (Quaternion.Euler(0, y, 0) * origin.transform.forward).normalized * castDistance;

                    if (Physics.Linecast(origPos, rayPoint, out hit, temp))
                    {
                        SetHitData(hit.point, i);
                        SetLineData(hit.point, i);

                    }
                    else
                    {
                        SetNullHitData(i);
                        SetLineData(rayPoint, i);
                    }
                    i += 1;
                }
                temp = this.terrainMask;
            }
        }



        /// <summary>
        /// used to set the index of the array after getting the raycast distance.
        /// </summary>
        private void SetHitData(Vector3 hitPoint, int hitIndex)
        {
            // Measured from the companion's position even when the ray started at arcOrigin.
            this.hits[hitIndex] = Vector3.Distance(this.companion.transform.position, hitPoint);
        }
        /// <summary>
        /// if nothing was hit, the index in the array is 0.
        /// </summary>
        private void SetNullHitData(int hitIndex)
        {
            this.hits[hitIndex] = 0;
        }
        /// <summary>
        /// draws a line at [hitindex] corresponding to the distance.
        /// </summary>
        private void SetLineData(Vector3 hitPoint, int hitIndex)
        {
            // The line's start follows the sweep origin: arcOrigin for CameraArc, the companion
            // otherwise.
            if (this.sensoryType == SensoryType.CameraArc)
            {
                this.visuals[hitIndex].GetComponent<LineRenderer>().SetPosition(0, this.arcOrigin.position);
            }
            else
            {
                this.visuals[hitIndex].GetComponent<LineRenderer>().SetPosition(0, this.companion.transform.position);
            }
            this.visuals[hitIndex].GetComponent<LineRenderer>().SetPosition(1, hitPoint);
        }
        #endregion

        #region Update
        private void Update()
        {
            // Raycast always sweeps. Mixed sweeps only when it has rays and then reads slices. Any
            // other structure value leaves the readings untouched.
            if (this.initialised)
            {
                switch (this.structure)
                {
                    case SensoryStructure.Raycast:
                        RaycastSensory();
                        break;
                    case SensoryStructure.Mixed:
                        if (this.segments > 0)
                        {
                            RaycastSensory();
                        }
                        EnemySensory();
                        break;
                }
            }
        }
        #endregion

        #region Data aquisition functions
        private void SetVisuals()
        {
            if (this.sliceRenderers.Length > 0)
            {
                foreach (MeshRenderer rend in this.sliceRenderers)
                {
                    rend.enabled = this.showVisuals;
                }
            }
            // Deactivating raysParent hides all ray lines at once, without destroying them.
            this.raysParent.SetActive(this.showVisuals);
        }
        public void ToggleVisuals()
        {
            if (this.showVisuals == true)
            {
                this.showVisuals = false;
            }
            else
            {
                this.showVisuals = true;
            }
            this.SetVisuals();
        }
        private void EnemySensory()
        {
            // Valid only after NewInitialise, which creates slices and an enemies array of the
            // same length.
            for (int i = 0; i < this.enemies.Length; i++)
            {
                this.enemies[i] = this.slices[i].EnemyDistance;
            }
        }
        private void RaycastSensory()
        {
            // CameraArc and Arc both sweep arcAngle, differing only in origin; Full sweeps
            // fullAngle from the companion.
            if (this.sensoryType == SensoryType.CameraArc)
            {
                if (!this.dividedSensory)
                {
                    Sweep(this.arcOrigin, arcAngle);
                }
                else
                {
                    DoubleSweep(this.arcOrigin, arcAngle);
                }
            }
            else if (this.sensoryType == SensoryType.Arc)
            {
                if (!this.dividedSensory)
                {
                    Sweep(this.comTransform, arcAngle);
                }
                else
                {
                    DoubleSweep(this.comTransform, arcAngle);
                }
            }
            else
            {
                if (!this.dividedSensory)
                {
                    Sweep(this.comTransform, fullAngle);
                }
                else
                {
                    DoubleSweep(this.comTransform, fullAngle);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the live array itself, so callers that keep it see each frame's new values.
        /// </summary>
        public float[] Hits
        {
            get
            { return hits; }
        }
        /// <summary>
        /// Changing this after Initialise changes ray spacing but not the lengths of hits or
        /// visuals.
        /// </summary>
        public int Segments
        {
            get
            { return segments; }
            set
            { segments = value; }
        }
        public List<Transform> EnemyTransforms
        {
            get { return this.enemyTransforms; }
            set { this.enemyTransforms = value; }
        }
        /// <summary>
        /// Returns the nearest non-null transform closer than 1000 units, measured from this sensor
        /// object's position. It returns null when the list is empty or every entry is null or at
        /// least that far away.
        /// </summary>
        public Transform Closest
        {
            get
            {
                Transform closest = null;
                if (this.enemyTransforms.Count > 0)
                {
                    float minDist = 1000;
                    foreach (Transform trans in this.enemyTransforms)
                    {
                        if (trans == null)
                        {
                            continue;
                        }
                        float dist = Vector3.Distance(trans.position, this.transform.position);
                        if (dist < minDist)
                        {
                            closest = trans;
                            minDist = dist;
                        }
                    }
                }
                return closest;
            }
        }
        #endregion
    }
}
