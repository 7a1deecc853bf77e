using UnityEngine;

/// <summary>
/// Base of the managers that live for the whole run (GameManager, SoundManager, ADManager,
/// MyHttpRequest, ConnManager). Instance finds the one object of T, or makes a new object named
/// after T carrying T, kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	protected Singleton()
	{
	}

	public static T Instance
	{
		get {
			if (_instance == null) {
				string name = typeof(T).Name;
				GameObject obj = GameObject.Find(name);
				if (obj != null) {
					_instance = obj.GetComponent<T>();
				}
				if (_instance == null) {
					obj = new GameObject(name);
					_instance = obj.AddComponent<T>();
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}
}
