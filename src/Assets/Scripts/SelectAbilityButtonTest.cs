using System.Linq;
using UnityEngine;

// This is a hack to let us use panel buttons for non-panel objects
// Puts in an OnClick() method that calls the character's selectedAbility method
// (Can't directly assign anything in the editor; need to pass at least one argument from here)
public class SelectAbilityButtonTest : MonoBehaviour
{
    public string abilityText;
    public CharacterSelectorTest character;

    /// <summary>
    /// character must be assigned in the inspector. abilityText is passed on unchanged.
    /// </summary>
    public void OnClick()
    {
        character.selectedAbility(abilityText);
    }
}
