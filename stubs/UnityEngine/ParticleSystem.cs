// Stand-in for Unity's ParticleSystem (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>
        /// This stub only flips a flag; unlike Unity's, it emits and simulates no particles.
        /// </summary>
        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = true;
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = false;
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
