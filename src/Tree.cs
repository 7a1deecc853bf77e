using UnityEngine;
using DG.Tweening;

public class Tree : ResourceObject
{
	public const int TOTAL_TYPE = 2;

	private const float SHAKE_OFFSET = 0.05f;
	private const float SHAKE_DURATION = 0.05f;

	private string originSpriteName;
	private float originPosX;

	#region MonoBehaviour methods

	protected override void Start ()
	{
		base.Start();

		originPosX = transform.position.x;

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

	// The stump is the original sprite name plus "_ex", like the rock's empty look.
	public override void changeToEmptySprite()
	{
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

	// A chop sways the tree a little to the side and back.
	public void shake()
	{
		transform.DOMoveX(originPosX + SHAKE_OFFSET, SHAKE_DURATION).OnComplete(() => {
			transform.DOMoveX(originPosX, SHAKE_DURATION);
		});
	}
	#endregion
}
