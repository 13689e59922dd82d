/*
 * Unity component whose overridable Main method does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class DebugConsole : MonoBehaviour
{
    public virtual void Main() {}
}
