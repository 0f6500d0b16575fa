/*
 * Searches depth-first for a descendant with the given name and returns its component of type T,
 * or null.
 */
namespace LorreNex.FinalSpike {
    using UnityEngine;

    public static class TransformExtensions {
        /// <summary>
        /// Return child with <paramref name="name"/> otherwise null if child doesn't exist.
        /// </summary>
        public static T FindAnyChild<T>(this Transform trans, string name) where T : Component {

            for (int i = 0; i < trans.childCount; i++) {
                if (trans.GetChild(i).childCount > 0) {
                    // Each child's subtree is searched before the child's own name, so a deeper
                    // match wins. If the found object lacks T, null is returned without searching
                    // further.
                    Transform child = FindAnyChild<Transform>(trans.GetChild(i), name); //more parents
                    if (child != null)
                        return child.GetComponent<T>();
                }

                if (trans.GetChild(i).name == name)
                    return trans.GetChild(i).GetComponent<T>();
            }

            return null;
        }
    }
}
