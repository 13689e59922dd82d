// Stand-in for the Unity engine's particle components (legacy ParticleEmitter/Animator and
// ParticleSystem): settings holders; a ParticleSystem set to play on awake plays once made; emitting
// keeps a count, nothing is simulated or drawn.
namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public float energy { get; set; }
		public float startEnergy { get; set; }
		public float size { get; set; }
		public float rotation { get; set; }
		public float angularVelocity { get; set; }
		public Color color { get; set; }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public float emitterVelocityScale { get; set; }
		public Vector3 worldVelocity { get; set; }
		public Vector3 localVelocity { get; set; }
		public Vector3 rndVelocity { get; set; }
		public bool useWorldSpace { get; set; } = true;
		public bool rndRotation { get; set; }
		public float angularVelocity { get; set; }
		public float rndAngularVelocity { get; set; }
		public Particle[] particles { get; set; } = new Particle[0];
		public int particleCount => particles.Length;
		public void ClearParticles() { particles = new Particle[0]; }
		public void Emit() { }
		public void Emit(int count) { }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { }
		public void Simulate(float deltaTime) { }
	}

	public sealed class ParticleAnimator : Component
	{
		public bool doesAnimateColor { get; set; } = true;
		public Vector3 worldRotationAxis { get; set; }
		public Vector3 localRotationAxis { get; set; }
		public float sizeGrow { get; set; }
		public Vector3 rndForce { get; set; }
		public Vector3 force { get; set; }
		public float damping { get; set; } = 1f;
		public bool autodestruct { get; set; }
		public Color[] colorAnimation { get; set; } = new Color[5];
	}

	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float time { get; set; }
		public float playbackSpeed { get; set; } = 1f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float gravityModifier { get; set; }
		public int maxParticles { get; set; } = 1000;
		public int particleCount { get; private set; }
		public bool isPlaying => m_Playing;
		public bool isPaused { get; private set; }
		public bool isStopped => !m_Playing && !isPaused;
		public bool IsAlive() => m_Playing;
		public bool IsAlive(bool withChildren) => m_Playing;
		public void Play() => Play(true);
		public void Play(bool withChildren) { m_Playing = true; isPaused = false; if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false); }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { m_Playing = false; isPaused = false; if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false); }
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { m_Playing = false; isPaused = true; if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false); }
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) { particleCount = 0; }
		public void Emit(int count) { particleCount = System.Math.Min(maxParticles, particleCount + count); }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren) { }
		public void Simulate(float t, bool withChildren, bool restart) { }
		internal override void OnAttached() { m_Playing = playOnAwake; }
		System.Collections.Generic.IEnumerable<ParticleSystem> Children()
		{
			foreach (Component c in GetComponentsInChildren(typeof(ParticleSystem), true)) if (!ReferenceEquals(c, this)) yield return (ParticleSystem)c;
		}
	}
}
