using UnityEngine;
using UnityEngine.EventSystems;

namespace ElraLix
{
    public static class GraphicsHelper
    {
        public static int GetLayerMask(string layerName)
        {
            return LayerMask.GetMask(layerName);
        }

        /// <summary>
        /// True while the pointer is over a UI object, so a tap on a button is not also taken as a
        /// tap on the play field.
        /// </summary>
        public static bool IsPointerOverUIObject()
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }
    }
}
