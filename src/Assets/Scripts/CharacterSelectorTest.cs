using UnityEngine;

// test scene: keeps the ability that a SelectAbilityButtonTest picked
public class CharacterSelectorTest : MonoBehaviour
{
	public string selectedAbilityText;

	public void selectedAbility(string abilityText)
	{
		selectedAbilityText = abilityText;
		Debug.Log("Selected ability: " + abilityText);
	}
}
