/*
 * Destroys its GameObject timeOut seconds after Awake, detaching children first when asked so they
 * survive.
 */
using System;
using UnityEngine;

[Serializable]
public class TimedObjectDestructor : MonoBehaviour
{
    public TimedObjectDestructor()
    {
        timeOut = 1.0f;
    }

	new public void Awake () {
		// Invoke looks up DestroyNow by name, so renaming that method breaks this silently.
		Invoke("DestroyNow", timeOut);
	}

	new public void DestroyNow () {
		if(detachChildren) {
			transform.DetachChildren();
		}
		DestroyObject(gameObject);
	}
	
	public float timeOut;
	public bool detachChildren;
	public void Main(){}
}
