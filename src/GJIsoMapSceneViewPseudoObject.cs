/*
 * Attaches a map, a display toggle and a GameObject to a scene object.
 */
using UnityEngine;

[System.Serializable]
public class GJIsoMapSceneViewPseudoObject : MonoBehaviour
{
    public GJIsoMap map;
    public bool show_map = true;
    public GameObject go;
 }
