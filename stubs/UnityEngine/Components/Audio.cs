// Stand-in for UnityEngine.AudioSource and AudioClip (silent: playing only keeps time).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;

		public AudioClip() { }
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		float playStart = -1f;

		/// <summary>
		/// Pitch is ignored here, while Unity's playback time scales with pitch.
		/// </summary>
		public bool isPlaying => playStart >= 0f && clip != null && (loop || Time.time - playStart < clip.length);

		public void Play() { playStart = Time.time; }
		public void Stop() { playStart = -1f; }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
	}
}
