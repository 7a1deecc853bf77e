using UnityEngine;

/// <summary>
/// Carries one number on an object, e.g. the ItemMaker.Attribute that an upgrade block stands
/// for.
/// </summary>
public class MyCustDataObj : MonoBehaviour {
	public int number;
}
