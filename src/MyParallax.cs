/*
 * Scrolls the object sideways by speed world units per second, so it can serve as a looping
 * background strip. When the object fully leaves one side of the world width, it reappears just
 * past the opposite edge. A positive speed moves it left. Before each wrap, onResetPositionCB runs
 * so listeners can react.
 */
using UnityEngine;

/**
 * 物件水平位移滾動，讀秒式，供做背景移動使用
 */
public class MyParallax : MonoBehaviour {
    // public
    public delegate void OnResetPosition(MyParallax para);
    public float speed = 1f;
    public float offsetX = 0;
    public bool bPaused = false;
    public OnResetPosition onResetPositionCB;

    // Use this for initialization
    void Start () {
    }

    /// <summary>
    /// Uses MyObject's size when that component is present, so any override of getSize applies.
    /// </summary>
    private Vector2 getSize() {
        MyObject myObj = GetComponent<MyObject>();
        if (myObj != null) {
            return myObj.getSize();
        }
        return Utils.getBoundarySize(this.gameObject);
    }
    
    // Update is called once per frame
    void Update () {
        if (bPaused) {
            return;
        }
        float delta = Time.deltaTime * speed;
        Vector3 pos = transform.position;
        pos.x -= delta;
        Vector2 size = getSize();

        // Half the width plus offsetX is how far past an edge the object must go before it counts
        // as off-screen.
        float maskX = size.x / 2 + offsetX;
        Vector2 worldSize = Utils.getWorldSize();
        if (speed > 0 && pos.x < -maskX) {
            if (onResetPositionCB != null) {
                onResetPositionCB(this);
            }
            // Size and position are read again after the callback, so any change it makes is used
            // in the wrap.
            pos = transform.position;
            size= getSize();
            maskX = size.x / 2 + offsetX;
            pos.x = maskX + worldSize.x;
        } else if (speed < 0 && pos.x > worldSize.x + maskX) {
            if (onResetPositionCB != null) {
                onResetPositionCB(this);
            }
            pos = transform.position;
            size= getSize();
            maskX = size.x / 2 + offsetX;
            pos.x = -maskX;
        }
        transform.position = pos;
    }
}
