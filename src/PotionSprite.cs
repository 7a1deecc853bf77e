/*
 * An item sprite for potions whose initOffset sets a fixed display offset.
 */
using UnityEngine;

public class PotionSprite : ItemSprite
{
	public void initOffset()
	{
		offsetX = -0.35f;
		offsetY =  0.57f;
	}
}
