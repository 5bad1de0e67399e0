/// <summary>
/// Starts combat through the combat manager when the event begins, then at once requests its own
/// finish. A static registrar links the event name to a factory, an editor export function and an
/// SQL import function. The import copies only id and type, and the export lists no required or
/// optional fields.
/// </summary>
public class EventSetInCombat : IEvent{
	public EventSetInCombat(NSMutableDictionary dictionary) : base(dictionary){
	}
	
	
	
	/// <summary>
	/// Built in a static initializer, pairing the event name with its create, export and import
	/// functions.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), 
		new IEventCreationFunction(create), 
		new EditorExportFunction(getEditorExportDictionary), 
		new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	public static NSDictionary getEditorExportDictionary(){
		NSMutableDictionary mutableDictionary = new NSMutableDictionary();
		mutableDictionary.setObjectforKey(getNameStatic(), "name");
		
		NSMutableDictionary required = new NSMutableDictionary();
		mutableDictionary.setObjectforKey(required, "required");

		NSMutableDictionary optional = new NSMutableDictionary();
		mutableDictionary.setObjectforKey(optional, "optional");
		
		return mutableDictionary;
	}
	
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql){
		NSMutableDictionary mutableDictionary = new NSMutableDictionary();
		
		object id = sql.objectForKey("id");
		if(id != null)
			mutableDictionary.setObjectforKey(id,"id");

        // The caller supplies the column key for the type, and absent keys are skipped, so the
        // result holds only keys present in the row.
        object type = sql.objectForKey(typeIdentifier);
        if (type != null)
            mutableDictionary.setObjectforKey(type, "type");

		return mutableDictionary;
	}
	
	public static IEvent create(NSMutableDictionary dictionary){
		return new EventSetInCombat(dictionary);
	}
	
	public static string getNameStatic(){
		return "tut_set_in_combat";
	}
	
	public override string getNameIEvent()
	{
		return getNameStatic();
	}
	
	/// <summary>
	/// An exact match on this event's name returns true; any other name defers to the base check.
	/// </summary>
	public override bool respondsToIEvent(string typeName){
		if(!typeName.Equals(getNameStatic())){
			return base.respondsToIEvent(typeName);
		}
		return true;
	}
	
	public override void Dispose(){
		base.Dispose();
	}
	
	public override void onEventBegin(){
        // Combat starts before the finish request, so the event ends only after the start call
        // returns.
        CombatManager.it().startCombat();
		requestFinishEvent();
	}
}
