/*
 * Part of the stand-in for Unity's player: small helpers that build scene objects in code, the way
 * a scene file or prefab would lay them out (no art: plain boxes and spheres).
 */
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Build
    {
        /// <summary> A new object, under parent at a local position; it takes the parent's layer unless one is named. </summary>
        public static GameObject Obj(string name, Transform parent = null, Vector3 localPos = default(Vector3), string layer = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                go.layer = parent.gameObject.layer;
            }
            go.transform.localPosition = localPos;
            if (layer != null) go.layer = LayerMask.NameToLayer(layer);
            return go;
        }

        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default(Vector3))
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            box.isTrigger = trigger;
            return box;
        }

        public static SphereCollider Sphere(GameObject go, float radius, bool trigger = false)
        {
            SphereCollider sphere = go.AddComponent<SphereCollider>();
            sphere.radius = radius;
            sphere.isTrigger = trigger;
            return sphere;
        }

        public static Rigidbody Body(GameObject go, float mass = 1f, bool kinematic = false)
        {
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.mass = mass;
            rb.isKinematic = kinematic;
            rb.useGravity = !kinematic;
            return rb;
        }

        public static ParticleSystem Particles(string name, Transform parent, Vector3 localPos = default(Vector3))
        {
            return Obj(name, parent, localPos).AddComponent<ParticleSystem>();
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text t = Obj(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Camera Cam(string name, Transform parent, Vector3 localPos, Vector3 euler, string tag = null)
        {
            GameObject go = Obj(name, parent, localPos);
            go.transform.localRotation = Quaternion.Euler(euler);
            if (tag != null) go.tag = tag;
            return go.AddComponent<Camera>();
        }

        /// <summary> A prefab: kept out of the scene, it gets no messages until instantiated. </summary>
        public static GameObject Prefab(GameObject go)
        {
            return Engine.MakeAsset(go);
        }

        /// <summary> A UI button whose click calls target.method(argument). </summary>
        public static UIClick Button(string name, Transform parent, MonoBehaviour target, string method, string argument = null)
        {
            GameObject go = Obj(name, parent);
            go.AddComponent<Image>();
            UIClick click = go.AddComponent<UIClick>();
            click.target = target;
            click.method = method;
            click.argument = argument;
            return click;
        }
    }
}
