/*
 * A base component holding a key navigation that MapCrawler fills from MapFocus.
 */
using UnityEngine;

public class UIKeyNavReference : MonoBehaviour
{
    public UIKeyNavigation keyNavRequiringFocus;
}
