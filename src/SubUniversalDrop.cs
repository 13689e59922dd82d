/*
 * Holds a list of UniversalDropItem, and the constructor stores the caller's list reference, so
 * later changes to that list show through.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class SubUniversalDrop
{
    public List<UniversalDropItem> item;

    public SubUniversalDrop(List<UniversalDropItem> it)
    {
        this.item = new List<UniversalDropItem>();
        this.item = it;
    }
}
