/*
 * Hides the inventory screen and shows the front screen when OnClick runs.
 */
using UnityEngine;

public class InventoryBackButton : MonoBehaviour
{
    
    public GameObject frontScreen;
    public GameObject inventoryScreen;

    public void OnClick(){
        inventoryScreen.SetActive(false);
        frontScreen.SetActive(true);
    }
}
