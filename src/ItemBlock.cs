/*
 * Component that holds an Item for a block, with its selected, locked and learned-prototype flags.
 */
using UnityEngine;

public class ItemBlock : MonoBehaviour {
	public Item dataobj = null;
	public bool bSelected = false;
	public bool bLocked = false;
	public bool bLearnedPrototype = false;
}
