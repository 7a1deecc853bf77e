/*
 * Base for pickups: a trigger plays the pickup sound, runs the subclass's OnCollect and destroys
 * the object, while landing from a jump re-sorts it and, unless turned off, makes it triggerable.
 */
using UnityEngine;
using DG.Tweening;

public abstract class CollectableObject : TriggerableObject {
    public static int SORTING_ORDER_OFFSET = -500;		// bring all above

    public bool bAutoSetTriggerFlag = true;
    
    #region Main

    protected override void OnTrigger() {
        SoundManager.playPickUp();
        OnCollect();
        Destroy(gameObject);
    }

    public override int initSortingOrder(int offset = 0) {
        return base.initSortingOrder(SORTING_ORDER_OFFSET);
    }
    protected override void afterJump() {
        base.afterJump();
        initSortingOrder();
        if (bAutoSetTriggerFlag) {
            setTriggerFlag(true);
        }
    }

    #endregion

    protected abstract void OnCollect();
}
