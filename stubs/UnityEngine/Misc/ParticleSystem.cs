// Stand-in for UnityEngine.ParticleSystem (Unity engine): nothing is drawn; Play, Emit and Clear are accepted
// and do nothing visible.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Emit(int count) { }
        public void Clear() { }
    }
}
