/*
 * Holds one Monster with its selection and lock flags.
 */
using UnityEngine;

public class MonsterBlock : MonoBehaviour {

	public Monster dataobj;

	public bool bSelected;
	public bool bLocked;
}
