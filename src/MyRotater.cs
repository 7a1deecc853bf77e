/*
 * Spins the object about z once more than delay seconds have passed. Each frame adds speed
 * degrees, negated when clockwise. bStopped freezes it.
 */
using UnityEngine;

public class MyRotater : MonoBehaviour {
    public float speed = 1f;
    public float delay;
    public bool bClockwise = true;
    [HideInInspector]
    public bool bStopped;
    private float elapsedTime;
    private float angle;

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
        if (bStopped) {
            return;
        }
        if (elapsedTime > delay) {
            angle += bClockwise ? -speed : speed;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
        elapsedTime += Time.deltaTime;
    }
}
