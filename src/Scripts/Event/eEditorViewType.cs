/// <summary>
/// Editor property view kinds: text as 0, then number entry and event chain.
/// </summary>
public enum eEditorViewType
{
	ePropertyView_Text = 0,
	ePropertyView_NumberEntry,
	ePropertyView_EventChain
}
