/// <summary>
/// Kinds of editor fields: an integer, localised text, or an event type.
/// </summary>
public enum eEventEditorObjectType
{
	EEOT_Int = 0,
	EEOT_LocalisedText,
	EEOT_EventType
}
