/*
 * Part of the stand-in for Unity's player: stands for a UI Button's onClick with one persistent
 * call, the target behaviour's public method with an optional string argument. The player
 * program's click=Name event invokes it.
 */
using UnityEngine;

namespace Player
{
    public class UIClick : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        public string argument;

        public void Invoke()
        {
            var m = target.GetType().GetMethod(method);
            m.Invoke(target, argument == null ? null : new object[] { argument });
        }
    }
}
