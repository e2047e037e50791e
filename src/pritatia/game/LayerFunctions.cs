/*
 * Sets a GameObject and, by depth-first recursion, every one of its descendants to the same named
 * layer.
 */
using UnityEngine;

namespace pritatia.game
{
    public class LayerFunctions
    {
        public static void ChangeAllLayers(GameObject gameObject, string layerName)
        {
            gameObject.layer = LayerMask.NameToLayer(layerName);
            int numChildren = gameObject.transform.childCount;
            if (numChildren > 0)
            {
                for (int i = 0; i < numChildren; i++)
                {
                    ChangeAllLayers(gameObject.transform.GetChild(i).gameObject, layerName);
                }
            }
        }
    }
}
