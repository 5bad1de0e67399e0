/*
 * On Awake, treats the UILabel's current text as a localisation key and replaces it with the
 * localised string.
 */
using UnityEngine;

public class SetLabelText : MonoBehaviour {
    public int type;

    public SetLabelText() {
    }

    private void Awake() {
        GetComponent<UILabel>().text = Localisation.GetLocalisedString(GetComponent<UILabel>().text);
    }
}
