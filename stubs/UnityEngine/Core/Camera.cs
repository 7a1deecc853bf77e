// Stand-in for UnityEngine.Camera: an orthographic 2-D camera over a Screen.width x Screen.height screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float orthographicSize = 5f;

		public Camera() { cameras.Add(this); }

		public float aspect => (float)Screen.width / Screen.height;

		// The first enabled, active camera in the scene whose object is tagged MainCamera.
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c.destroyed);
				return cameras.Find(c => c.enabled && c.gameObject.inScene && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy);
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float hh = orthographicSize, hw = hh * aspect;
			return new Vector3((p.x - c.x) / hw * Screen.width / 2f + Screen.width / 2f, (p.y - c.y) / hh * Screen.height / 2f + Screen.height / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float hh = orthographicSize, hw = hh * aspect;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / (Screen.width / 2f) * hw, c.y + (p.y - Screen.height / 2f) / (Screen.height / 2f) * hh, c.z + p.z);
		}
	}
}
