/*
 * Wraps an Item as a pickup that shows the item's sprite and, for Rare or better, a halo. In an
 * adventure scene, collecting adds it to the picked items and destroys it at once. In the game
 * scene it flies to a rack for its kind or to the stash; when neither has room it dims, hops and
 * becomes collectable again after five seconds. bHasCollected keeps overlapping triggers from
 * handling it twice.
 */
using UnityEngine;
using DG.Tweening;

public class CollectableItem : CollectableObject {

    /// <summary>
    /// Wait before a rejected item returns to full opacity and can be collected again.
    /// </summary>
    private const float DID_TRIGGERED_DURATION = 5f;		// object cannot be triggered for a while since something is not right to put the item
    public Item item;
    public GameObject halo;
    
    private bool bHasCollected = false;

    /// <summary>
    /// Returns null with a warning when the prefab can't be loaded; an item without a sprite
    /// filename keeps the prefab's sprite.
    /// </summary>
    public static CollectableItem getInstance(Item item) {
        GameObject prefab = Resources.Load("Prefabs/CollectableItem", typeof(GameObject)) as GameObject;
        if (prefab != null) {
            GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            // sprite
            string spriteFilename = item.getSpriteFilename();
            if (spriteFilename != null) {
                Sprite newSprite = Utils.getSpriteFromSheet(spriteFilename, "items_atlas");
                Utils.changeSprite(go, newSprite);
            }
			CollectableItem cItem = go.GetComponent<CollectableItem>();
			cItem.item = item;
            return cItem;
        }
        Utils.logWarning("cannot load prefab");
        return null;
    }

    public override int initSortingOrder(int offset = 0) {
        // The offset argument is ignored in favour of SORTING_ORDER_OFFSET. The halo shares the
        // item's order, and the shadow sits one below so it draws behind.
        int order = base.initSortingOrder(SORTING_ORDER_OFFSET);
        Utils.setSortingOrder(halo, order);
        Transform tShadow = transform.Find("Shadow");
        if (tShadow != null) {
            Utils.setSortingOrder(tShadow, order - 1);
        }
        return order;
    }

    /// <summary>
    /// Skips the base behaviour that destroys the object, because OnCollect decides when, or
    /// whether, to destroy it.
    /// </summary>
    protected override void OnTrigger() {
        OnCollect();
    }

    protected override void OnCollect() {
        // Set before any work so a second trigger during the fly animation or the rejected wait is
        // ignored.
        if (bHasCollected) {
            return;
        }
        bHasCollected = true;
        if (adventureScene != null) {
            // add the content
            GameData.instance.addPickedItem(item);
            GameData.instance.increaseTotalCollectedItems();
            Sprite sprite = item.getSprite();
            Vector3 pos = transform.position;
            adventureScene.showFlyingSprite(sprite, pos, 0.5f);
            SoundManager.playPickUp();
            Destroy(gameObject);
        } else if (gameScene != null) {
			RackSprite rs = gameScene.getARandomRack(item.kind, true);
            // Collection goes ahead when a rack for the item's kind exists or the stash has space;
            // the rack wins when both do.
            if (rs != null || GameData.instance.isAbleToPutStashItem()) {
                GameData.instance.removeLostItem(item);
                gameScene.removeCollectableItem(this);
                Vector2 pos = Vector2.zero;
                if (rs != null) {
                    rs.addItem(item);
                    pos = rs.getPosition();
                } else {
                    GameData.instance.addStashItem(item);
                    pos = gameScene.depository.transform.position;
                }
				// rack has the item
                Utils.setSortingOrder(this, 32767);

                // show moving animation
                float scale = item.getDisplayScale() * 1.2f;
                float sprintTime = 0.5f;
                transform.DOScale(new Vector2(scale, scale), sprintTime);
                // Destruction waits for the move to finish, and only then does the rack redraw, so
                // the item appears there as it lands.
                transform.DOMove(pos, sprintTime, false).OnComplete(delegate () {
                    Destroy(gameObject);
                    SoundManager.play("something_dropped");
                    if (rs != null) {
                        rs.updateDisplay();     // update the rack display
                    }
                });
            } else {
                // no capacity for keeping the item....
                gameScene.growl("S_GROWL_NO_CAPACITY_FOR_ITEM");
                Utils.setOpacity(gameObject, 0.3f);
                Transform shadow = transform.Find("Shadow");
                if (shadow != null) {
                    Utils.setOpacity(shadow.gameObject, 0.15f);
                }
                // A small hop, at most 0.3 to either side.
                float dx = Utils.randomWithin(-0.3f, 0.3f);     // don't jump too far...
                float dy = Utils.random(0.3f);
                jump(dx, dy, 1f);
                SoundManager.playJump();

                // After the wait, opacity is restored and bHasCollected is cleared, so touching
                // the item again retries collection.
                Utils.delayProcess(DID_TRIGGERED_DURATION, delegate () {
                    if (gameObject != null) {
                        Utils.setOpacity(gameObject, 1);
                        if (shadow != null) {
                            Utils.setOpacity(shadow.gameObject, 0.5f);
                        }
                    }
                    bHasCollected = false;
                });                
            }
        }
    }

    public void showHalo() {
        Animator animator = halo.GetComponent<Animator>();
        animator.enabled = true;
        halo.gameObject.SetActive(true);
    }

    public void hideHalo() {
        Animator animator = halo.GetComponent<Animator>();
        animator.enabled = false;
        halo.gameObject.SetActive(false);
    }

    public override void setVisible(bool bShowIt) {
        base.setVisible(bShowIt);
        // The halo appears only for Rare or higher items but is hidden whenever the item is
        // hidden.
        if (bShowIt && item != null && item.quality >= Item.Quality.Rare) {
            showHalo();
        }
        if (!bShowIt) {
            hideHalo();
        }
    }

	public void displayAsRealSize() {
	    // This is the same scale the item reaches at the end of its fly-to-rack animation.
	    float scale = item.getDisplayScale() * 1.2f;
		transform.localScale = new Vector2(scale, scale);
	}
}
