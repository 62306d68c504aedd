// Stand-in for the Unity engine: audio. Plays nothing; Play sets isPlaying.

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}
}
