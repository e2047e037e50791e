/*
 * Stand-in for the Unity engine (not Unity itself): the visual components the scripts touch.
 * Nothing is drawn; each keeps the values set on it, and an Animator keeps its parameters.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary> True from Play until Stop. </summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        /// <summary> The last state passed to Play. </summary>
        public string state { get; private set; }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(name, out value) && value;
        }

        public void Play(string stateName) { state = stateName; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public float startWidth = 1f;
        public float endWidth = 1f;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor, endColor;
        public float startWidth, endWidth;

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    /// <summary> A straight line between two keys, held flat outside them. </summary>
    [System.Serializable]
    public class AnimationCurve
    {
        private float m_TimeStart, m_ValueStart, m_TimeEnd, m_ValueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { m_TimeStart = timeStart, m_ValueStart = valueStart, m_TimeEnd = timeEnd, m_ValueEnd = valueEnd };
        }

        public float Evaluate(float time)
        {
            if (m_TimeEnd <= m_TimeStart) return m_ValueStart;
            return Mathf.Lerp(m_ValueStart, m_ValueEnd, (time - m_TimeStart) / (m_TimeEnd - m_TimeStart));
        }
    }

    public class Canvas : Behaviour { }
}
