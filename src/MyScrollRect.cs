/*
 * Extends Unity's ScrollRect with an optional automatic scroll that starts after a delay. It steps
 * the content upward until it has covered the difference between the content height and the
 * viewport height. A user drag cancels the automatic scroll and raises onBeginDragCB.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyScrollRect : ScrollRect {
    public delegate void OnBeginDragDelegate();
    public OnBeginDragDelegate onBeginDragCB;

    Coroutine autoScrollingCoroutine = null;
    float autoScrollingSpeed = 1f;

    public override void OnBeginDrag(PointerEventData data) {
        base.OnBeginDrag(data);
        stopAutoScrolling();
        if (onBeginDragCB != null) {
            onBeginDragCB();
        }
    }

    /// <summary>
    /// Nothing happens when the content is no taller than the viewport. A repeated call replaces
    /// the coroutine that is already running.
    /// </summary>
    public void startAutoScrolling(float speed = 1f, float delay = 2f) {
        autoScrollingSpeed = speed;

        // compute how much we need to scroll.
        RectTransform contentTrans = content;
        // the height of the underlying Image.rectTransform determines how far you can scroll
        float contentH = contentTrans.sizeDelta.y;
        RectTransform scrollerTrans = GetComponent<RectTransform>();
        // the height of the visible region
        float scrollerH = scrollerTrans.sizeDelta.y;
        if (contentH > scrollerH) {
            float distance = contentH - scrollerH;
            if (autoScrollingCoroutine != null) {
                StopCoroutine(autoScrollingCoroutine);
            }
            autoScrollingCoroutine = StartCoroutine(processAutoScrolling(delay, distance));
        }
    }

    /// <summary>
    /// Every 0.1 s the content moves up by the speed in local units until the total moved reaches
    /// distance. For example, distance 50 at speed 1 takes about 5 s after the delay. The last step
    /// can overshoot: distance 5 at speed 2 moves 6.
    /// </summary>
    public IEnumerator processAutoScrolling(float delay, float distance) {
        if (distance > 0) {
            yield return new WaitForSeconds(delay);
            float offsetY = 0;
            while(offsetY < distance) {
                yield return new WaitForSeconds(0.1f);
                Vector3 pos = content.transform.localPosition;
                pos.y += autoScrollingSpeed;
                offsetY += autoScrollingSpeed;
                content.transform.localPosition = pos;
            }
        }
    }

    public void stopAutoScrolling() {
        if (autoScrollingCoroutine != null) {
            StopCoroutine(autoScrollingCoroutine);
            autoScrollingCoroutine = null;
        }
    }
}
