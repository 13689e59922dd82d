/*
 * Runs the particle emitter five seconds ahead on Awake, so it starts populated.
 */
using UnityEngine;

[System.Serializable]
public class prewarm : MonoBehaviour
{
	void Awake()
	{
		ParticleEmitter p = (ParticleEmitter)GetComponent("ParticleEmitter");
		p.Simulate(5);
	}
}
