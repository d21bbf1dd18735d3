/*
 * Applies a serialized sorting layer name and order to every Renderer on the GameObject. Setting
 * either property pushes the value to all renderers. Awake and OnValidate pass the stored fields
 * back through the setters, so the values take effect at startup and whenever they are edited in
 * the inspector, including in edit mode.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
    [SerializeField]
    private int orderInLayer;

    [SortingLayerAttribute]
    [SerializeField]
    private string layerName = "Default";

    public string LayerName
    {
        get
        {
            return layerName;
        }
        set
        {
            layerName = value;
            foreach (var renderer in GetComponents<Renderer>())
            {
                renderer.sortingLayerName = layerName;
            }
        }
    }

    public int OrderInLayer
    {
        get
        {
            return orderInLayer;
        }
        set
        {
            orderInLayer = value;
            foreach (var renderer in GetComponents<Renderer>())
            {
                renderer.sortingOrder = orderInLayer;
            }
        }
    }

    void Awake()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    void OnValidate()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }
}
