/*
 * Identifies which friendly unit stands on a triggered dungeon tile and passes it on to later
 * events. When the event begins, it reads the tile position from the dungeon blackboard folder and
 * asks the dungeon for the unit at that world position. If that unit is of the friendly player
 * type, its warrior type ID is stored in the event globals folder under "selected_warrior". The
 * next event id comes from the single editor parameter, imported from SQL column p1.
 */
using System;
using UnityEngine;
using ExtensionMethods;

public class EventTileEventTriggered : IEvent {
private int m_nextEventID;
public EventTileEventTriggered(NSMutableDictionary dictionary) : base(dictionary) {
// This is the only per-instance setting; it is read from next_event_id, which
// convertSQLDictionaryToGameDictionary fills from p1.
m_nextEventID = dictionary.objectForKey("next_event_id").intValue();
}
private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));
public static NSDictionary getEditorExportDictionary() {
NSMutableDictionary editorDictionary = new NSMutableDictionary();
editorDictionary.setObjectforKey((object)getNameStatic(), "name");int paramIndex = 0;NSMutableDictionary params1 = new NSMutableDictionary();NSMutableDictionary param = new NSMutableDictionary();
param.setObjectforKey((object)"Next Event", "name");
param.setObjectforKey((object)"What event follows this one?", "tooltip");
param.setObjectforKey((NSObject)NSNumber.numberWithInt(3), "type");
param.setObjectforKey((NSObject)NSNumber.numberWithInt(paramIndex), "pindex");
param.setObjectforKey((object)(string.Empty), "sql");
params1.setObjectforKey((object)param, (NSNumber.numberWithInt(paramIndex)).stringValue());
paramIndex++;

editorDictionary.setObjectforKey((object)params1, "required");
NSMutableDictionary params2 = new NSMutableDictionary();
editorDictionary.setObjectforKey((object)params2, "optional");

return editorDictionary;
}
public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql) {
NSMutableDictionary dictionary = new NSMutableDictionary();
object idString = sql.objectForKey("id");
if(idString != null) {
dictionary.setObjectforKey(idString, "id");
}
object typeString = sql.objectForKey(typeIdentifier);
if(typeString != null) {
dictionary.setObjectforKey(typeString, "type");
}
int idx = 1;
NSObject stringValue2 = (NSObject)sql.objectForKey((NSString.stringWithFormat("p%i",idx)));
if(stringValue2 != null) {	dictionary.setObjectforKey(stringValue2, "next_event_id");}
idx++;

return dictionary;
}
public static IEvent create(NSMutableDictionary dictionary) {
return new EventTileEventTriggered(dictionary);
}
public static string getNameStatic() {
return "dun_tile_event_triggered";}
public override string getNameIEvent() {
return getNameStatic();}
public override bool respondsToIEvent(string typeName) {
if(typeName.Equals(getNameStatic())) {
return true;}return base.respondsToIEvent(typeName);}
public override void Dispose() {
base.Dispose();
}
public override void onEventBegin() {
NSMutableDictionary blackboard = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
// These coordinates must already be in the dungeon folder when this event begins, because x and y
// are used below without a null check.
DictionaryValueItem x = blackboard.objectForKey("tile_event_position_x");
DictionaryValueItem y = blackboard.objectForKey("tile_event_position_y");

// The two coordinates form the first two components of the Vector4, with the last two set to 0.
Unit playerUnit = Dungeon.it().getUnitFromWorldPosition(new Vector4(x.floatValue(), y.floatValue(), 0,0));
// Missing or non-friendly units leave selected_warrior untouched, so any earlier value stays in
// place.
if (playerUnit != null
	&& playerUnit.getPlayerType() == PlayerType.PlayerFriendlyType)
{
	NSMutableDictionary eventGlobals = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
	eventGlobals.setObjectforKey((object)playerUnit.getWarriorTypeID(), "selected_warrior");
}

// Chaining happens in every case, including when no unit was selected.
addEventToChain(m_nextEventID);requestFinishEvent();}
}
