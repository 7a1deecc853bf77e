/*
 * A rock resource that records its starting sprite name in Start. When exhausted, it switches to
 * the same name with an "_ex" suffix from the main atlas, if that sprite exists. spout creates ten
 * small dirt sprites at the rock's position. Each one jumps to a random point within 1.5 units
 * horizontally and 1 unit vertically over 0.8 seconds, then fades out and is destroyed over one
 * second.
 */
using UnityEngine;
using DG.Tweening;

public class Rock : ResourceObject
{
	public GameObject body;

	public const int TOTAL_TYPE = 2;

	private string originSpriteName;

	#region MonoBehaviour methods

	protected override void Start ()
	{
		base.Start();

		// save origin sprite name
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null && sr.sprite != null)
		{
			originSpriteName = sr.sprite.name;
		}
		else {
			logWarning("cannot get the sprite name!");
		}
	}

	#endregion

	#region Override methods

	public override void changeToEmptySprite()
	{
		// If Start could not read a sprite name, the rock keeps its current sprite.
		if (originSpriteName != null)
		{
			string spriteName = originSpriteName + "_ex";
			Sprite s = Utils.getSpriteFromSheet(spriteName, "main_atlas");
			if (s != null) {
				Utils.changeSprite(this, s);
			}
		}
	}

	#endregion


	#region Public methods

	// Throw out items.
	public void spout()
	{
		int num   = 10;
		int order = Utils.getSortingOrder(this);

		for (int i = 0; i < num; ++i) {
			GameObject gobj = Utils.createSpriteGameObject("dirt_stone_1");

			gobj.transform.SetParent(transform);
			gobj.transform.position = transform.position;
			gobj.transform.localScale = new Vector2(0.2f, 0.2f);
			// The debris is placed one order above the rock so it is drawn in front of it.
			gobj.setSortingOrder(order + 1);

			Vector2 target = transform.position;
			target.x += Utils.randomWithin(-1.5f, 1.5f);
			target.y += Utils.randomWithin(-1f, 1f);
			float duration = 0.8f;
			int   jumpNum  = 1;
			float jumpPower  = 0.5f;
			gobj.transform.DOJump(target, duration, jumpNum, jumpPower, false).SetEase(Ease.Linear).OnComplete(() => {
				Fade.OutAndDestroy(gobj, 1.0f);
			});
		}
	}
	#endregion
}
