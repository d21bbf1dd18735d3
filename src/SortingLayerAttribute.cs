/*
 * Marker attribute for string fields that hold a sorting layer name.
 */
using UnityEngine;

class SortingLayerAttribute : PropertyAttribute
{
}
