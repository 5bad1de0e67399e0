/*
 * On click, shows the inventory screen object and hides the front menu object.
 */
using UnityEngine;

public class InventoryTestButton : MonoBehaviour {
    public GameObject inventoryScreen;
    public GameObject frontMenu;

    public InventoryTestButton() {
    }

    public void OnClick() {
        inventoryScreen.SetActive(true);
        frontMenu.SetActive(false);
    }
}
