/*
 * Builds a standalone GameObject on the "Lines" layer with a two-point LineRenderer, in the given
 * colour and alpha, 0.1 units wide at both ends.
 */
using UnityEngine;

namespace pritatia.game
{
    public class Lines
    {
        public static GameObject CreateLine(Vector3 start, Vector3 end, Color color, float alpha = 0.75f, float duration = 0.2f)
        {
            // Color is a struct passed by value, so changing alpha here leaves the caller's colour
            // unchanged.
            color.a = alpha;
            GameObject myLine = new GameObject();
            myLine.transform.position = start;
            myLine.AddComponent<LineRenderer>();
            myLine.layer = LayerMask.NameToLayer("Lines");
            LineRenderer lr = myLine.GetComponent<LineRenderer>();
            lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
            lr.SetColors(color, color);
            lr.SetWidth(0.1f, 0.1f);
            lr.SetPosition(0, start);
            lr.SetPosition(1, end);
            return myLine;
        }
    }
}
