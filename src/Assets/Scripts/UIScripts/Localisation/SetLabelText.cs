using UnityEngine;

public class SetLabelText : MonoBehaviour {
    public int type;

    public SetLabelText() {
    }

    private void Awake() {
        GetComponent<UILabel>().text = DravoNia.GetLocalisedString(GetComponent<UILabel>().text);
    }
}
