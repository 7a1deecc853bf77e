/*
 * A Unity component that attaches a Quest data object to its game object.
 */
using UnityEngine;


public class QuestObject : MonoBehaviour
{
	public Quest dataobj;

}
