/*
 * Builds the save-slot row from two template widgets when the menu starts. Start fills a fixed
 * three-entry save table. LayoutSavePanels then clones the continue template for each leading
 * filled slot and the new-adventure template for each remaining slot, and keeps every clone in
 * panels under its slot index.
 */
using UnityEngine;

public class GameSavesMenu : MonoBehaviour 
{
	private const int MAX_SAVES = 3;
	public UIWidget NewAdventurePanel;
	public UIWidget ContinueAdventurePanel;
	public UIWidget DeleteAdventurePanel;
	
	// store information about the saved games
	private SaveGame[] savedGames = new SaveGame[MAX_SAVES];
	// this holds the panels when they've been instantiated
	private UIWidget[] panels = new UIWidget[MAX_SAVES];
	
	// Use this for initialization
	void Start () 
	{
		savedGames[0].empty = false;
		savedGames[0].name = "Saved Game One";
		savedGames[0].level = 8;
		
		savedGames[1].empty = true;
		savedGames[1].name = string.Empty;
		savedGames[1].level = 0;
		
		savedGames[2].empty = true;
		savedGames[2].name = string.Empty;
		savedGames[2].level = 0;		
		
		LayoutSavePanels();
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Slots are spaced by the continue template's width split three ways. For example, a width of
	/// 600 gives 200, so with only slot 0 filled the clones sit at x 0, 200 and 400. Without a
	/// continue template, spacing stays 0 and every new-adventure clone sits at x 0.
	/// </summary>
	void LayoutSavePanels()
	{
		int panelIndex = 0;
		float spacing = 0.0f;

		if(ContinueAdventurePanel != null)
		{
			spacing = ContinueAdventurePanel.width/(float)MAX_SAVES;
		
			for(panelIndex=0;panelIndex<MAX_SAVES;panelIndex++)
			{
				if(!savedGames[panelIndex].empty)
				{
					panels[panelIndex] = (UIWidget)GameObject.Instantiate(ContinueAdventurePanel);
					panels[panelIndex].gameObject.SetActive(true);
					panels[panelIndex].transform.parent = ContinueAdventurePanel.transform.parent;
					panels[panelIndex].transform.localScale = Vector3.one;
					panels[panelIndex].transform.localPosition = new Vector3(panelIndex*spacing,0,0);
				}
				else
				{
					// Stops at the first empty slot, and the next loop resumes from this index, so
					// any later filled slot also gets a new-adventure clone.
					break;
				}
			}
		}
		
		if(NewAdventurePanel != null)
		{
			for(;panelIndex<MAX_SAVES;panelIndex++)
			{
				panels[panelIndex] = (UIWidget)GameObject.Instantiate(NewAdventurePanel);
				panels[panelIndex].gameObject.SetActive(true);
				panels[panelIndex].transform.parent = NewAdventurePanel.transform.parent;
				panels[panelIndex].transform.localScale = Vector3.one;
				panels[panelIndex].transform.localPosition = new Vector3(panelIndex*spacing,0,0);
			}
		}
	}
}
