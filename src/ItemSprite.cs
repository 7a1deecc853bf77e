/*
 * Item sprite tied to a master monster sprite; it can sparkle on a repeating timer and can mirror
 * itself around the master to face right.
 */
using UnityEngine;

public class ItemSprite : MyObject {

	public Item dataobj;
	public MonsterSprite master;

	protected float offsetX;
	protected float offsetY;

	protected bool bFaceRight;
	protected bool bShining;

	float timeElapsed;
	float SHINING_INTERVAL = 2f;

	protected override void Update () {
		base.Update ();
		if (bShining) {
			timeElapsed += Time.deltaTime;
			
			// Subtracting the interval keeps leftover time, so the period does not drift.
			if (timeElapsed > SHINING_INTERVAL) {
				timeElapsed -= SHINING_INTERVAL;
				
				showShineEffect();
				delayProcess(0.5f, () => {
					showShineEffect();
				});
			}
		}
	}

	public void shining () {
		bShining = true;
		// A negative start delays the first burst, so items that begin shining together sparkle
		// out of step.
		timeElapsed = - Utils.random(0.5f);
	}

	public void unshining () {
		bShining = false;
	}

	/// <summary>
	/// Flips only while facing left: negates x scale and mirrors the position across the master's
	/// x, e.g. master 1.0 and item 0.6 moves to 1.4. Returns whether a flip happened.
	/// </summary>
	public virtual bool flipHorizontalAsRight () {
		if (!bFaceRight) {
			bFaceRight = true;
			Vector2 tmp = transform.localScale;
			tmp.x *= -1;
			transform.localScale = tmp;
			
			Vector2 position = transform.position;
			Vector2 masterPos = master.gameObject.transform.position;
			float diff = masterPos.x - position.x;
			position.x += diff * 2;
			transform.position = position;
			return true;
		}
		return false;
    }

	public void setOffset (float x, float y) {
		offsetX = x;
		offsetY = y;
	}

	public Vector2 getOffset () {
		return new Vector2(offsetX, offsetY);
	}

	public bool isFacingRight () {
		return bFaceRight;
	}

	public void showShineEffect () {
		Vector2 pos = Vector2.zero;
		Vector2 boundarySize = Utils.getBoundarySize(this);
		float ratio = 0.7f;
		// Shrinks the random offset by 0.7 so sparkles stay inside the item's bounds.
		pos.x = ((boundarySize.x/2) - Utils.random(boundarySize.x)) * ratio;
		pos.y = ((boundarySize.y/2) - Utils.random(boundarySize.y)) * ratio;
		showShineEffect(pos);
	}

	public void showShineEffect (Vector2 pos) {
		GameObject prefab = Resources.Load("Prefabs/Shine Animation", typeof(GameObject)) as GameObject;
		if (prefab != null) {
			GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.SetParent(transform);
			obj.transform.localPosition = pos;
			int order = getSortingOrder();
			// One above the item's order so the shine draws in front of it.
			Utils.setSortingOrder(obj, order+1);
		}
	}
}
