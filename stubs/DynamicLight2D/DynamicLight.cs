// Stand-in for the 2D Dynamic Lights asset (namespace DynamicLight2D): a light that draws nothing.
using UnityEngine;

namespace DynamicLight2D
{
	public class DynamicLight : MonoBehaviour
	{
		public float LightRadius = 20f;
	}
}
