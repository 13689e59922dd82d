/*
 * Serializable record holding a spr_name string, an int id and a Vector2 target, which starts at
 * zero.
 */
using System;
using UnityEngine;

[Serializable]
public class GJIsoDropObjectTypeDescription
{
    public string spr_name;
    public int id;
    public Vector2 target;

    public GJIsoDropObjectTypeDescription()
    {
        target = Vector2.zero;
    }
}
