/*
 * Turns arrival at the current map location into a one-shot hand-off. When the event begins, it
 * looks up the event stored in the location's enter-settlement slot, clears that slot, queues the
 * stored event as the next link in the chain and asks to finish. The editor description declares
 * no parameters, and the SQL import copies only the id and type.
 */
using System;
using UnityEngine;

public class EventArriveAtSettlement : IEvent {
public EventArriveAtSettlement(NSMutableDictionary dictionary) : base(dictionary) {
}
/// <summary>
/// Binds the name returned by getNameStatic to the factory, editor export and SQL import functions,
/// so this event can be built from its type name.
/// </summary>
private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));
public static NSDictionary getEditorExportDictionary() {
NSMutableDictionary editorDictionary = new NSMutableDictionary();
editorDictionary.setObjectforKey((object)getNameStatic(), "name");int paramIndex = 0;
NSMutableDictionary params1 = new NSMutableDictionary();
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
return dictionary;
}
public static IEvent create(NSMutableDictionary dictionary) {
return new EventArriveAtSettlement(dictionary);
}
public static string getNameStatic() {
return "set_arrive_at_settlement";}
public override string getNameIEvent() {
return getNameStatic();}
public override bool respondsToIEvent(string typeName) {
if(typeName.Equals(getNameStatic())) {
return true;}return base.respondsToIEvent(typeName);}
public override void Dispose() {
base.Dispose();
}
public override void onEventBegin() {
MapStatus adventureMapStatus = Adventure.it().getMapStatus();
// This read must come before the clear on the next line; reversing the two would lose the stored
// event id before it is chained.
int eventToStore = GlobalMembersSettlementLocationHelper.getEventAtSettlementLocation(adventureMapStatus.getCurrentLocationID(), WQSettlementLocation.eWQSettlementLocationEnterSettlement);
// Clearing the slot means the stored event is handed on once per store for this location rather
// than on every later arrival.
GlobalMembersSettlementLocationHelper.clearSettlementLocationEvent(adventureMapStatus.getCurrentLocationID(), WQSettlementLocation.eWQSettlementLocationEnterSettlement);
addEventToChain(eventToStore);requestFinishEvent();
}

}
