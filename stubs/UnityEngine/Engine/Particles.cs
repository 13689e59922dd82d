// Stand-in for the Unity engine's particle components (legacy ParticleEmitter/Animator and
// ParticleSystem): settings holders and the system's play state (it plays once made, as one set to
// play on awake); nothing is emitted, simulated or drawn.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public Vector3 localVelocity { get; set; }
		public void ClearParticles() { }
		public void Emit() { }
		public void Simulate(float deltaTime) { }
	}

	public sealed class ParticleAnimator : Component
	{
		public float sizeGrow { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		public bool isPlaying => m_Playing;
		public bool isPaused { get; private set; }
		public bool isStopped => !m_Playing && !isPaused;
		public void Play() => Play(true);
		public void Play(bool withChildren) { m_Playing = true; isPaused = false; if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false); }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { m_Playing = false; isPaused = false; if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false); }
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { m_Playing = false; isPaused = true; if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false); }
		internal override void OnAttached() { m_Playing = true; }
		System.Collections.Generic.IEnumerable<ParticleSystem> Children()
		{
			foreach (Component c in GetComponentsInChildren(typeof(ParticleSystem), true)) if (!ReferenceEquals(c, this)) yield return (ParticleSystem)c;
		}
	}
}
