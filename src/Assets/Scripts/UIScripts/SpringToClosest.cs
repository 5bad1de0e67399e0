/*
 * On Awake, subscribes an empty handler to the UIScrollView's drag-finished event.
 */
using UnityEngine;

public class SpringToClosest : MonoBehaviour {
    public SpringToClosest() {
    }

    private void Awake() {
        GetComponent<UIScrollView>().onDragFinished += OnDragFinished;
    }

    private void OnDragFinished() {
    }
}
