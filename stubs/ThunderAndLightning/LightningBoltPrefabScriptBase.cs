// Stand-in for the Thunder & Lightning asset (namespace DigitalRuby.ThunderAndLightning): a bolt renderer
// that draws nothing.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	public class LightningBoltPrefabScriptBase : MonoBehaviour
	{
		public virtual void Trigger(Vector3? start, Vector3? end)
		{
		}
	}
}
