/*
 * Part of the stand-in for Unity's player: prints what Unity's inspector would show of named
 * objects: for each component its public and serialized fields, and for the engine's own
 * components the values set on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Print looks up each named object, writes its active state and layer, and then writes one
    /// line for every field that Fields returns for each of its components, each value rendered by
    /// Format.
    /// </summary>
    public static class Inspector
    {
        public static void Print(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                GameObject go = Project.FindAny(name);
                if (go == null)
                {
                    Engine.Write("inspect: no object named " + name);
                    continue;
                }
                Engine.Write("inspect " + name + " (active " + go.activeInHierarchy + ", layer " + LayerMask.LayerToName(go.layer) + ")");
                foreach (Component c in go.GetComponents<Component>())
                    foreach (KeyValuePair<string, object> field in Fields(c))
                        Engine.Write("  " + c.GetType().Name + "." + field.Key + " = " + Format(field.Value, 0));
            }
        }

        /// <summary> The fields and values the inspector shows for one component. </summary>
        public static List<KeyValuePair<string, object>> Fields(Component c)
        {
            List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();
            if (c is Transform)
            {
                // A Transform here shows only its world position and Euler angles, unlike Unity's
                // inspector, which shows the local position, rotation and scale.
                list.Add(new KeyValuePair<string, object>("position", c.transform.position));
                list.Add(new KeyValuePair<string, object>("eulerAngles", c.transform.eulerAngles));
                return list;
            }
            if (c is Behaviour) list.Add(new KeyValuePair<string, object>("enabled", ((Behaviour)c).enabled));
            Stack<Type> types = new Stack<Type>();
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                types.Push(t);
            foreach (Type t in types)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (f.IsNotSerialized || f.FieldType.IsSubclassOf(typeof(Delegate))) continue;
                    string name = f.Name.StartsWith("m_") ? char.ToLower(f.Name[2]) + f.Name.Substring(3) : f.Name;
                    list.Add(new KeyValuePair<string, object>(name, f.GetValue(c)));
                }
            }
            return list;
        }

        public static string Format(object value, int depth)
        {
            if (value == null) return "None";
            if (value is UnityEngine.Object) return (UnityEngine.Object)value == null ? "None" : ((UnityEngine.Object)value).name;
            if (value is float) return ((float)value).ToString("0.###", CultureInfo.InvariantCulture);
            if (value is Vector3)
            {
                Vector3 v = (Vector3)value;
                return "(" + Format(v.x, 0) + ", " + Format(v.y, 0) + ", " + Format(v.z, 0) + ")";
            }
            if (value is Vector2)
            {
                Vector2 v = (Vector2)value;
                return "(" + Format(v.x, 0) + ", " + Format(v.y, 0) + ")";
            }
            if (value is string) return "\"" + value + "\"";
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is IList)
            {
                List<string> items = new List<string>();
                foreach (object item in (IList)value) items.Add(Format(item, depth + 1));
                return "[" + string.Join(", ", items.ToArray()) + "]";
            }
            if (depth > 1 || !(t.IsSerializable || t.IsValueType)) return t.Name;
            StringBuilder sb = new StringBuilder("{");
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                sb.Append(sb.Length > 1 ? ", " : "").Append(f.Name).Append('=').Append(Format(f.GetValue(value), depth + 1));
            return sb.Append('}').ToString();
        }
    }
}
