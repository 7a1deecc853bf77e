// Stand-in for the "Sprite Mask" asset's SpriteMask (global namespace, shadows UnityEngine.SpriteMask): masks
// the sprites under it to a rectangle of `size`; children marked SkipMasking are left out. Draws nothing here.
using UnityEngine;

public class SpriteMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1f, 1f);

	/// Re-applies the mask to the sprites under this object (after size or children change).
	public void updateSprites()
	{
	}
}
