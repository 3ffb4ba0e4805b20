// Stand-in for Unity's AudioSource and AudioClip (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        bool playing;

        public bool isPlaying { get { return playing; } }
        // Host: the last clip given to PlayOneShot and how many one-shots were played.
        public AudioClip lastOneShotClip { get; private set; }
        public int oneShotCount { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            lastOneShotClip = clip;
            oneShotCount++;
        }

        public void Play() { playing = clip != null; }

        public void Pause() { playing = false; }
    }
}
