/*
 * Gives a 2D game object touch handling, layout geometry, depth sorting, jump tweens and coroutine
 * bookkeeping. Input arrives in one of two ways. When _bDetectClickingByCheckMousePos is set,
 * Update polls Fire1 and hit-tests the mouse against getResponsibleArea. Otherwise Unity's
 * collider-driven OnMouseDown, OnMouseUp and OnMouseUpAsButton do the work. Both ways feed the
 * did* methods, which update the press state and invoke the public delegates. A first click fires
 * didClick and opens a 0.3 s window, during which a second click fires didDoubleClick instead.
 * Holding for 0.5 s fires didLongPressed once per press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // for List and Dictionary
using DG.Tweening;

public class MyObject : MonoBehaviour {
    // public
    public delegate void OnMouseDownDelegate(MyObject myobj);
    public delegate void OnMouseMoveDelegate(MyObject myobj);
    public delegate void OnMouseUpDelegate(MyObject myobj);
    public delegate void OnClickDelegate(MyObject myobj);
    public delegate void OnDoubleClickDelegate(MyObject myobj);
    public delegate void OnLongPressedDelegate(MyObject myobj);
    public delegate void OnJumpDelegate(MyObject myobj);
    /// <summary>
    /// Callbacks that subclasses and other objects hook into; each one is invoked only when
    /// non-null and receives this object.
    /// </summary>
    public OnMouseDownDelegate onMouseDownCB;
    public OnMouseMoveDelegate onMouseMoveCB;
    public OnMouseUpDelegate onMouseUpCB;
    public OnClickDelegate onClickCB;
    public OnDoubleClickDelegate onDoubleClickCB;
    public OnLongPressedDelegate onLongPressCB;
    public OnJumpDelegate onJumpCB;
    public int custValue;
    public string custStr;
    
    // private
    private float pressedTime;
    /// <summary>
    /// Chooses the input way: true means Update hit-tests the mouse position against the area,
    /// false means the collider-based Unity callbacks are used.
    /// </summary>
    protected bool _bDetectClickingByCheckMousePos;
    /// <summary>
    /// Set after a first click and cleared either by a second click or by clickingTimeout after 0.3
    /// s; while it is set, the next click counts as a double click.
    /// </summary>
    protected bool bClicking;
    protected bool bPressed;
    /// <summary>
    /// Ensures didLongPressed fires only once per press; didMouseDown resets it.
    /// </summary>
    protected bool bLongPressTriggered;
    protected IEnumerator clickingCoroutine;
    /// <summary>
    /// Created on first use by addTempCoroutine, so it may be null.
    /// </summary>
    protected Dictionary<string, Coroutine> tmpCoroutines;

    //
    // Unity override methods
    //
    protected virtual void Awake () {
    }

    protected virtual void Start () {
    }

    /// <summary>
    /// Runs the long-press timer and the polling form of click detection. In polling mode a single
    /// press fires didMouseDown, and then either didClick or didDoubleClick, in the same frame.
    /// </summary>
    protected virtual void Update () {
        if (bPressed) {
            pressedTime += Time.deltaTime;
            // With a 0.5 s threshold at 60 fps, the long press fires on about the 30th frame of
            // holding; pressedTime is reset only by didMouseUp.
            if (pressedTime >= 0.5f && bLongPressTriggered == false) {
                bLongPressTriggered = true;
                didLongPressed();
            }
            didMouseMove();
        }
        // detect mouse clicked or pressed
        if (Input.GetButtonDown("Fire1") && _bDetectClickingByCheckMousePos) {
            Vector2 pos = Utils.getMousePos();
            Rect responsibleArea = this.getResponsibleArea();
            if (!Utils.isClickingGUI() && responsibleArea.Contains(pos)) {
                didMouseDown();
                // Cancels any pending timeout first so that only one timer ever runs and an old
                // one cannot clear bClicking after a new click.
                stopClickingCoroutine();
                if (!bClicking) {
                    didClick();
                    bClicking = true;
                    startClickingCoroutine();
                } else {
					didDoubleClick();
                    bClicking = false;
                }
            }
        }
        // bPressed ensures didMouseUp pairs with an earlier didMouseDown and does not fire for a
        // release that started elsewhere.
        if (Input.GetButtonUp("Fire1") && _bDetectClickingByCheckMousePos && bPressed) {
            didMouseUp();
        }
    }

    protected bool isValid {
        get {
            // Unity's overloaded == makes this false for destroyed objects as well as null
            // references.
            return (this != null && gameObject != null && transform != null);
        }
    }

    // from Unity.GameObject, 如果物件有複合式object，則其內部的complex object需實作OnMouseDown和OnMouseUp與呼叫MyObject相關的function
    protected virtual void OnMouseDown () {
        if (!Utils.isClickingGUI() && _bDetectClickingByCheckMousePos == false) {
            didMouseDown();
        }
    }

    // from Unity.GameObject, 如果物件有複合式object，則其內部的complex object需實作OnMouseDown和OnMouseUp與呼叫MyObject相關的function
    protected virtual void OnMouseUp() {
        if (_bDetectClickingByCheckMousePos == false && bPressed) {
            didMouseUp();
        }
    }

    // from Unity.GameObject
    protected virtual void OnMouseUpAsButton() {
        if (!Utils.isClickingGUI() && _bDetectClickingByCheckMousePos == false) {
            // detect double click
            stopClickingCoroutine();
            if (!bClicking) {
                didClick();
                bClicking = true;
                startClickingCoroutine();
            } else {
                didDoubleClick();
                bClicking = false;
            }
        }
    }

    //
    // our own method
    //
    protected virtual void didMouseDown() {
        bPressed = true;
        bLongPressTriggered = false;
        if (onMouseDownCB != null) {
            onMouseDownCB(this);
        }
    }

    protected virtual void didMouseMove() {
    }

    protected virtual void didMouseUp() {
        bPressed = false;
        pressedTime = 0;
        if (onMouseUpCB != null) {
            onMouseUpCB(this);
        }
    }

    protected virtual void didClick() {
        if (onClickCB != null) {
            onClickCB(this);
        }
    }

    protected virtual void didDoubleClick() {
        if (onDoubleClickCB != null) {
            onDoubleClickCB(this);
        }
    }

    protected virtual void didLongPressed() {
        if (onLongPressCB != null) {
            onLongPressCB(this);
        }
    }

    /// <summary>
    /// Keeps the IEnumerator so stopClickingCoroutine can stop this exact instance.
    /// </summary>
    private void startClickingCoroutine() {
        clickingCoroutine = clickingTimeout();
        StartCoroutine(clickingCoroutine);
    }

    private void stopClickingCoroutine() {
        if (clickingCoroutine != null) {
            StopCoroutine(clickingCoroutine);
            clickingCoroutine = null;
        }
    }

    private IEnumerator clickingTimeout() {
        yield return new WaitForSeconds(0.3f);
        bClicking = false;
    }

    public bool isVisible() {
        if (this != null && gameObject != null) {
            return gameObject.activeInHierarchy;
        } else {
            return false;
        }
    }

    // get the size of this MyObject.
    // USE getSize() RATHER THAN GameObject.GetComponent<Renderer>().bounds.size!!! 
    // simply take Boundary.size.x as width and Boundary.size.y as height
    public virtual Vector2 getSize() {
        Vector2 size = Utils.getBoundarySize(this); // depends on the mesh renderer
        if (size.x == 0 || size.y == 0) {
            logWarning("the size is incorrect! " + this + ", size: " + size);
        }
        return size;
    }

    // 取得物件 “在世界座標中的” 腳底中心點位置
    // 物件本身的Transform的座標點在物件本身的中心點
    public virtual Vector2 getCenterBottomPos() {
        Vector2 pos = Vector2.zero;
        if (this != null && transform != null) {
            pos = transform.position; // Transform的座標是以中心為原點
            float h = getSize().y;
            pos.y -= h/2;
        }
        return pos;
    }

    // 讓使用者實際在畫面上看到的物件的中心位置，也是我們拿來判定interpolation的位置
    //（用legs部分的位置來判斷物件的actual center）
    public virtual Vector2 getActualCenter() {
        Vector2 pos = Vector2.zero;
        if (this != null && transform != null) {
            pos = transform.position; // Transform的座標是以中心為原點
            float spriteH = Utils.getSpriteActualSize(this).y;
            float h = getSize().y;
            pos.y += -spriteH/2 + h/2;
        }
        return pos;
    }

    // used for checking whether the position is in the area of a MyObject
    // by default, this is the area of getCenterBottomPos() and getSize()
    public virtual Rect getResponsibleArea() {
        return getResponsibleArea(Vector2.zero, Vector2.zero);
    }

    // for specifying offset and scale of responsible area
    public virtual Rect getResponsibleArea(Vector2 posOffset, Vector2 sizeOffset) {
        Vector2 bottomCenter = getCenterBottomPos();
        Vector2 responsibleSize = getSize() + sizeOffset;

        float topLeftX = bottomCenter.x - responsibleSize.x / 2;
        float topLeftY = bottomCenter.y;
        Vector2 topLeft = new Vector2(topLeftX, topLeftY) + posOffset;
        return new Rect(topLeft, responsibleSize);
    }

    // 用物件底部中心點在世界座標中的的y位置來計算sorting order（如果地板還要往下upward offset，要放在這個函式裡用y去判定動態計算才會正常
    public virtual int initSortingOrder(int offset = 0) {
        Vector2 worldSize = Utils.getWorldSize();
        Vector2 bottomCenter = getCenterBottomPos();
        float y = bottomCenter.y;
        // Objects lower on screen get higher orders, so they draw in front. For example, world
        // height 10 and bottom y 3 give (10 − 3) × 100 = 700 plus offset. The (int) cast
        // truncates, so bottoms less than 0.01 apart can share an order.
        int sortingOrder = (int) ((worldSize.y - y) * 100) + offset;
        setSortingOrder(sortingOrder);
        // find the shadow (or any child needs to be set sorting order)
        if (GetComponent<MySpriteShadow>() != null) {
            // The child name matches the one MySpriteShadow gives the object it creates; the
            // shadow is kept one order behind its owner.
            Transform s = transform.Find("Shadow");
            if (s != null) {
                Utils.setSortingOrder(s, sortingOrder - 1);
            }
        }
        return sortingOrder;
    }

    // default: setting this game object's renderer as sorting order z
    public virtual void setSortingOrder(int z) {
        Utils.setSortingOrder(this, z);
    }

    public virtual int getSortingOrder() {
        return Utils.getSortingOrder(this);
    }

    public bool chance(int successNum) {
        return Utils.chance(successNum);
    }
    
    public void jumpRandomly() {
        jumpRandomly(Vector2.zero);
    }

    public void jumpRandomly(float power) {
        jumpRandomly(Vector2.zero, power);
    }

    /// <summary>
    /// Adds random offsets from Utils.randomWithin, scaled by power, to the caller's offset. The
    /// vertical range (−0.5 to 0.2) is the smaller of the two.
    /// </summary>
    public void jumpRandomly(Vector2 offset, float power = 1f) {
        float offsetX = Utils.randomWithin(-0.5f, 0.5f) * power;
        float offsetY = Utils.randomWithin(-0.5f, 0.2f) * power;
        offsetX += offset.x;
        offsetY += offset.y;
        jump(offsetX, offsetY, power);
    }

    public void jumpByDirection(Const.Direction dir = Const.Direction.None, float power = 1f) {
        float offsetX = 1;
        if (dir == Const.Direction.None) {
            // With no direction, Utils.chance(50) picks the side, so the jump moves horizontally
            // by ±power units.
            offsetX = Utils.chance(50) ? 1 : -1;
        } else if (dir == Const.Direction.Left) {
            offsetX = -1;
        } else if (dir == Const.Direction.Right) {
            offsetX = 1;
        }
        float finalOffsetX = (1) * power * offsetX;
        jump(finalOffsetX, 0, power);
    }

    // 跳一下，power越大跳越高
    public void jump(float offsetX = 0, float offsetY = 0, float power = 1) {
        if (this != null && transform != null) {
            Vector2 pos = transform.position;
            pos.x += offsetX;
            pos.y += offsetY;
            float jumpHeight = 0.8f * power;
            int numJumps = 1;
            float duration = 0.5f;
            transform.DOJump(pos, jumpHeight, numJumps, duration).
                SetEase(Ease.Linear).OnComplete(afterJump);
        }
    }

    // 設定物件顯示
    public virtual void setVisible(bool bShowIt) {
        gameObject.SetActive(bShowIt);
    }

    protected virtual void afterJump() {
        if (onJumpCB != null) {
            onJumpCB(this);
        }
    }

    // 是否要讓 MyObject 負責偵測滑鼠點擊等動作
    public virtual bool isResponsible() {
        return gameObject.activeInHierarchy;
    }

    protected Coroutine delayProcess(float delay, Utils.MyCallback callback) {
        return Utils.delayProcess(delay, callback, this);
    }

    protected Dictionary<string, Coroutine> getTmpCoroutines() {
        return tmpCoroutines;
    }

    /// <summary>
    /// Dictionary.Add throws if the guid is already registered, so each key must be unique until it
    /// is removed.
    /// </summary>
    public void addTempCoroutine(string guid, Coroutine aCoroutine) {
        if (tmpCoroutines == null) {
            tmpCoroutines = new Dictionary<string, Coroutine>();
        }
        tmpCoroutines.Add(guid, aCoroutine);
    }

    /// <summary>
    /// Only forgets the entry; the coroutine keeps running.
    /// </summary>
    public void removeTempCoroutine(string guid) {
        if (tmpCoroutines != null) {
            tmpCoroutines.Remove(guid);
        }
    }

    /// <summary>
    /// Stops every registered coroutine, then empties the registry.
    /// </summary>
    protected void clearAllTempCoroutines() {
        if (tmpCoroutines != null) {
            foreach(Coroutine coroutine in tmpCoroutines.Values) {
                StopCoroutine(coroutine);
            }
            tmpCoroutines.Clear();
        }
    }

	/// <summary>
	/// Without a collider the OnMouse* callbacks no longer fire. Polling mode uses only the
	/// computed area, so it keeps working.
	/// </summary>
	protected void disableTouch() {
        Collider2D coll = GetComponent<Collider2D>();
        if (coll != null) {
            Destroy(coll);
        }
    }

    public void removeAllChildren() {
        Utils.removeAllChildren(gameObject);
    }

    public bool removeChild(GameObject parent, string childName) {
        return Utils.removeChild(parent, childName);
    }

    //
    // log
    //
    public virtual void log(string str) {
        Utils.log(str);
    }

    public virtual void logWarning(string str) {
        Utils.logWarning(str);
    }

    public virtual void logError(string str) {
        Utils.logError(str);
    }
}
