/*
 * NGUI drag-and-drop inventory item. Pressing it shows the description box and copies its own
 * sprite and its Sprite child's sprite into the CurrentItemBacking and CurrentItemSprite objects.
 * Dragging records where the item came from and raises its own depth and its first child's depth
 * by one. Releasing either sends it back or moves it onto a container, displacing the container's
 * first child to the item's old parent, then restores the depths.
 */
using UnityEngine;

public class InventoryItem : UIDragDropItem {
    private Vector3 originalPos;

    private Transform originalParent;

    public GameObject descriptionBox;

    public InventoryItem() {
    }

    protected void OnPress() {
        descriptionBox.SetActive(true);
        GameObject.Find("CurrentItemBacking").GetComponent<UISprite>().spriteName = base.GetComponent<UISprite>().spriteName;
        GameObject.Find("CurrentItemSprite").GetComponent<UISprite>().spriteName = base.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName;
    }

    protected override void OnDragDropStart() {
        // Saved so that a rejected or missed drop can return the item.
        originalPos = base.transform.position;
        originalParent = base.transform.parent;
        base.OnDragDropStart();
        base.GetComponent<UIWidget>().depth++;
        base.transform.GetChild(0).GetComponent<UIWidget>().depth++;
    }

    protected override void OnDragDropRelease(GameObject surface) {
        base.OnDragDropRelease(surface);
        // The container is searched for from the hit surface up through its parents; no surface
        // means no container.
        UIDragDropContainer uIDragDropContainer = (!surface) ? null : NGUITools.FindInParents<UIDragDropContainer>(surface);
        if (uIDragDropContainer != null) {
            Transform transform = (!(uIDragDropContainer.reparentTarget != null)) ? uIDragDropContainer.transform : uIDragDropContainer.reparentTarget;
            // A container with rarity 0 accepts any item; otherwise the rarities must match, or
            // the item goes back to its old parent and position.
            if (uIDragDropContainer.GetComponent<ItemRarity>().rarity != 0 && uIDragDropContainer.GetComponent<ItemRarity>().rarity != base.GetComponent<ItemRarity>().rarity) {
                base.transform.parent = originalParent;
                base.transform.position = originalPos;
            } else {
                // The container's first child moves to the dragged item's old parent at local
                // zero, unless it is the dragged item itself, so the two trade places.
                Transform child = uIDragDropContainer.transform.GetChild(0);
                if (child != null && child != base.transform) {
                    child.parent = originalParent;
                    child.localPosition = Vector3.zero;
                }
                // The position comes from the reparent target when one is set, otherwise from the
                // container itself.
                base.transform.position = transform.position;
            }
        } else {
            // Dropped outside any container: only the position is restored, not the parent.
            base.transform.position = originalPos;
        }
        // Undoes the depth raise from drag start.
        base.GetComponent<UIWidget>().depth--;
        base.transform.GetChild(0).GetComponent<UIWidget>().depth--;
    }
}
