/*
 * When clicked, switches on every GameObject listed in toActivate, in array order.
 */
using UnityEngine;

public class ExpandAbilitiesButtonTest : MonoBehaviour {
    public GameObject[] toActivate;
    
    public void OnClick()
    {
        foreach (var item in toActivate)
        {
            item.SetActive(true);
        }
       
    }
}
