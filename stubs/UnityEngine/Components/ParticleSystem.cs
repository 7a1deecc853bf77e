// Stand-in for UnityEngine.ParticleSystem (no particles; one cycle lasts `duration`).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 1f;
	}
}
