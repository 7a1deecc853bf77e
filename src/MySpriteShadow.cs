/*
 * At start, gives a sprite a child called "Shadow" that copies its sprite in half-transparent
 * black, with a sorting order one below the parent. Default mode offsets the shadow slightly along
 * the object's rotation. TopDown mode centres it and scales it up by 5%. Nothing happens without a
 * SpriteRenderer.
 */
using UnityEngine;

public class MySpriteShadow : MonoBehaviour {
    public enum Mode {
        Default,
        TopDown,
    }
    public Mode mode;

    // Use this for initialization
    void Start () {
        SpriteRenderer srSparent = GetComponent<SpriteRenderer>();
        if (srSparent != null) {
            GameObject shadow = new GameObject();
            shadow.name = "Shadow";
            SpriteRenderer srShadow = shadow.AddComponent<SpriteRenderer>();
            srShadow.sprite = srSparent.sprite;
            srShadow.color = new Color32(0, 0, 0, 128);
            srShadow.sortingOrder = srSparent.sortingOrder - 1;
            shadow.transform.SetParent(transform);
            shadow.transform.localScale = new Vector2(1, 1);
            shadow.transform.localRotation = Quaternion.Euler(0, 0, 0);
            if (mode == Mode.Default) {
                float rotateZ = transform.rotation.eulerAngles.z;
                // offset
                float angle = Utils.angle2Radian(rotateZ);
                float distance = -0.03f;
                // Uses the world z rotation converted with Utils.angle2Radian. At 0° the offset is
                // (0, −0.03); at 90° it is (−0.03, 0).
                float offsetX = distance * Mathf.Sin(angle);
                float offsetY = distance * Mathf.Cos(angle);
                shadow.transform.localPosition = new Vector2(offsetX, offsetY);
            } else { // TopDown
                shadow.transform.localScale = new Vector2(1.05f, 1.05f);
                shadow.transform.localPosition = new Vector2(0, 0);
            }
        }
    }
}
