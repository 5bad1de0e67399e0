/*
 * Records how many units are in the dungeon's player group in a blackboard entry, then continues
 * the event chain. The constructor takes the blackboard key, the blackboard folder id and the next
 * event id from the game dictionary. convertSQLDictionaryToGameDictionary builds that dictionary
 * from SQL columns p1 to p3, in the same order as the three editor parameters. When no dungeon is
 * active nothing is written, but the next event is still chained and the event finishes.
 */
using System;
using UnityEngine;
using ExtensionMethods;

public class EventStoreDungeonPartySize : IEvent {
private string m_blackboardKey;
private string m_blackboardID;
private int m_nextEventID;
public EventStoreDungeonPartySize(NSMutableDictionary dictionary) : base(dictionary) {
m_blackboardKey = (string)dictionary.objectForKey("blackboard_key");
m_blackboardID = (string)dictionary.objectForKey("blackboard_id");
// intValue is called directly on the lookup result, so the dictionary is expected to carry
// next_event_id.
m_nextEventID = dictionary.objectForKey("next_event_id").intValue();
}
private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));
public static NSDictionary getEditorExportDictionary() {
NSMutableDictionary editorDictionary = new NSMutableDictionary();
// Each parameter entry is stored under its pindex as a string key, so the three required entries
// end up under "0", "1" and "2". Only a required section is added here.
editorDictionary.setObjectforKey((object)getNameStatic(), "name");int paramIndex = 0;NSMutableDictionary params1 = new NSMutableDictionary();NSMutableDictionary param = new NSMutableDictionary();
param.setObjectforKey((object)"Blackboard Key", "name");
param.setObjectforKey((object)"the key to use", "tooltip");
param.setObjectforKey((NSObject)NSNumber.numberWithInt(2), "type");
param.setObjectforKey((NSObject)NSNumber.numberWithInt(paramIndex), "pindex");
param.setObjectforKey((object)(string.Empty), "sql");
params1.setObjectforKey((object)param, (NSNumber.numberWithInt(paramIndex)).stringValue());
paramIndex++;

NSMutableDictionary param2 = new NSMutableDictionary();
param2.setObjectforKey((object)"Blackboard ID", "name");
param2.setObjectforKey((object)"the blackboard to store in", "tooltip");
param2.setObjectforKey((NSObject)NSNumber.numberWithInt(2), "type");
param2.setObjectforKey((NSObject)NSNumber.numberWithInt(paramIndex), "pindex");
param2.setObjectforKey((object)(string.Empty), "sql");
params1.setObjectforKey((object)param2, (NSNumber.numberWithInt(paramIndex)).stringValue());
paramIndex++;

NSMutableDictionary androidkilltemp = new NSMutableDictionary();
androidkilltemp.setObjectforKey((object)"Next Event ID", "name");
androidkilltemp.setObjectforKey((object)(string.Empty), "tooltip");
androidkilltemp.setObjectforKey((NSObject)NSNumber.numberWithInt(2), "type");
androidkilltemp.setObjectforKey((NSObject)NSNumber.numberWithInt(paramIndex), "pindex");
androidkilltemp.setObjectforKey((object)(string.Empty), "sql");
params1.setObjectforKey((object)androidkilltemp, (NSNumber.numberWithInt(paramIndex)).stringValue());
paramIndex++;

editorDictionary.setObjectforKey((object)params1, "required");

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
// Editor indices start at 0 but SQL columns are read from p1, so pindex 0 (Blackboard Key) maps to
// p1, pindex 1 to p2 and pindex 2 to p3. A missing column simply leaves that key out of the
// result.
NSObject stringValue2 = (NSObject)sql.objectForKey((NSString.stringWithFormat("p%i",idx)));
if(stringValue2 != null) {	dictionary.setObjectforKey(stringValue2, "blackboard_key");}
idx++;

NSObject stringValue3 = (NSObject)sql.objectForKey((NSString.stringWithFormat("p%i",idx)));
if(stringValue3 != null) {	dictionary.setObjectforKey(stringValue3, "blackboard_id");}
idx++;

NSObject stringValue4 = (NSObject)sql.objectForKey((NSString.stringWithFormat("p%i",idx)));
if(stringValue4 != null) {	dictionary.setObjectforKey(stringValue4, "next_event_id");}
idx++;

return dictionary;
}
public static IEvent create(NSMutableDictionary dictionary) {
return new EventStoreDungeonPartySize(dictionary);
}
public static string getNameStatic() {
return "dun_store_party_size";}
public override string getNameIEvent() {
return getNameStatic();}
public override bool respondsToIEvent(string typeName) {
if(typeName.Equals(getNameStatic())) {
return true;}return base.respondsToIEvent(typeName);}
public override void Dispose() {
base.Dispose();
}
public override void onEventBegin() {
if( Dungeon.isActive() ) {
// The folder is looked up by m_blackboardID, and the count is set under m_blackboardKey within it,
// replacing whatever that key held.
NSMutableDictionary folder = GlobalMembersBlackboard.getBlackboardFolder(m_blackboardID);
UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
// A null group counts as 0 units, so the key is still written; for example, an absent party stores
// 0.
int unitCount = playerGroup != null ? playerGroup.getUnitCount() : 0;
folder.setObjectforKey((NSObject)unitCount, m_blackboardKey);
}

// This runs whether or not a dungeon is active, so the chain always advances to m_nextEventID.
addEventToChain(m_nextEventID);requestFinishEvent();}
}
