/*
 * Declares an empty serializable class with a no-op constructor and no state.
 */
using UnityEngine;
using System;

[Serializable()]
public class SOLRADORElementAligns 
{
	public SOLRADORElementAligns()
	{
	}	
}
