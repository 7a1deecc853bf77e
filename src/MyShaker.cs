/*
 * Shakes the object along one axis by adding a sine-based offset to its current position every
 * frame. The offset can be clamped so the object's extent stays inside the bounds of a boundary
 * object. Objects without a RectTransform get the offset divided by 100.
 */
using UnityEngine;
/**
 * 物件震動式效果
 */
public class MyShaker : MonoBehaviour {
    public enum Direction {
        Horizontal,
        Vertical
    };
    public Direction direction; // 是左右搖動還是上下搖動
    public float speed = 5f;
    public float distance = 1f;
    public float delay;
    public bool bStopped;
    public GameObject boundary;
    private float elapsedTime;

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
        if (bStopped) {
            return;
        }
        // delay shifts the phase of the sine wave; it does not postpone the start of movement.
        float movement = Mathf.Sin((elapsedTime + delay) * speed);
        float x = transform.position.x;
        float y = transform.position.y;
        float slideInPixel = movement * distance;
        RectTransform rectTrans = GetComponent<RectTransform>();
        // it's MyObject which moves?
        if (rectTrans == null) {
            // For example, distance 1 with the sine at its peak moves a non-UI object by 0.01.
            slideInPixel /= 100f;
        }
        if (direction == Direction.Horizontal) {
            x += slideInPixel;
        } else {
            y += slideInPixel;
        }
        // 超出boundary的部分就限制在它的內部
        if (boundary != null) {
            Vector2 size = Utils.getBoundarySize(this);
            Vector2 boundarySize= Utils.getBoundarySize(boundary);
            if (direction == Direction.Horizontal) {
                float width = size.x;
                float boundaryWidth = boundarySize.x;
                float leftMin = boundary.transform.position.x - boundaryWidth / 2;
                float rightMax = boundary.transform.position.x + boundaryWidth / 2;
                // This keeps the whole width inside the boundary. For example, a boundary centred
                // at 0 that is 4 wide, with an object 1 wide, limits x to −1.5 to 1.5.
                if (x < leftMin + width / 2) {
                    x = leftMin + width / 2;
                } else if (x > rightMax - width / 2) {
                    x = rightMax - width / 2;
                }
            } else {
                float height = size.y;
                float boundaryHeight = boundarySize.y;
                float topMin = boundary.transform.position.y - boundaryHeight / 2;
                float topMax = boundary.transform.position.y + boundaryHeight / 2;
                if (y < topMin + height / 2) {
                    y = topMin + height / 2;
                } else if (y > topMax - height / 2) {
                    y = topMax - height / 2;
                }
            }
        }
        // Assigning a Vector2 sets z to 0.
        transform.position = new Vector2(x, y);
        elapsedTime += Time.deltaTime;
    }
}
