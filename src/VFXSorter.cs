/*
 * Gives the renderers of this object's particle system and all child particle systems one sorting
 * layer and order. It does this in Awake, which ExecuteInEditMode also runs in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class VFXSorter : MonoBehaviour
{
    public int sortingOrder;
    public string sortingLayer = "Default";
    private readonly List<Renderer> _allRenderers = new List<Renderer>();

    private void Awake()
    {
        GetAllRenderers();
        // Applied once, so later changes to the fields take effect only on the next Awake.
        SetRenderingLayerProperties();
    }

    private void SetRenderingLayerProperties()
    {
        foreach (var r in _allRenderers)
        {
            r.sortingLayerName = sortingLayer;
            r.sortingOrder = sortingOrder;
        }
    }

    private void GetAllRenderers()
    {
        var parentSystem = GetComponent<ParticleSystem>();
        // The results include this object's own particle system, so its renderer is listed twice
        // and gets the same values twice.
        var childSystems = GetComponentsInChildren<ParticleSystem>();

        if(parentSystem != null)
            _allRenderers.Add(gameObject.GetComponent<Renderer>());

        foreach (var system in childSystems)
            _allRenderers.Add(system.GetComponent<Renderer>());
    }
} 
