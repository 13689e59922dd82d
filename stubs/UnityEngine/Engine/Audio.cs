// Stand-in for the Unity engine's audio: AudioSource (play state and settings; no sound) and AudioClip.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying => m_Playing && (loop || clip == null || clip.length <= 0f || time < clip.length);

		public void Play() { m_Playing = true; time = 0f; }
		public void Stop() { m_Playing = false; }
		public void Pause() { m_Playing = false; }
	}
}
