/*
 * Holds a Rarity value that InventoryItem compares between dragged items and containers.
 */
using UnityEngine;

public class ItemRarity : MonoBehaviour {
    public Rarity rarity;

    public ItemRarity() {
    }
}
