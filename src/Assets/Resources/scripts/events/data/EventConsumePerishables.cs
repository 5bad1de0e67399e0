/*
 * Rolls each perishable item in the party's shared stash, and in the inventories of each party
 * unit that has an inventory talent, against the item's spoil chance, and deletes the items that
 * spoil. onEventBegin adds up the spoiled counts from consumeItemsInInventory over all these
 * inventories. If any item spoiled, it chains a large-text notice event, then asks for this event
 * to finish.
 */
using System;
using ExtensionMethods;


public class EventConsumePerishables : IEvent
{

	/// <summary>
	/// Pairs the static name with the create factory when the class is initialised.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar (EventConsumePerishables.getNameStatic (), new IEventCreationFunction (EventConsumePerishables.create), null, null);

	public EventConsumePerishables (NSMutableDictionary dict) : base (dict)
	{

	}


	public static IEvent create(NSMutableDictionary dict)
	{
		return new EventConsumePerishables (dict);
	}

	public static string getNameStatic( )
	{
		return "gen_consume_perishables";
	}

	public override string getNameIEvent( )
	{
		return EventConsumePerishables.getNameStatic( );
	}

	public override bool respondsToIEvent( string typeName )
	{
		// Matches its own name first and otherwise defers to base, so it answers for its own type
		// as well as any type the base answers for.
		return typeName.Equals( EventConsumePerishables.getNameStatic( ) ) ? true : 
			base.respondsToIEvent(typeName);
	}

	public override void Dispose ()
	{
		base.Dispose ();
	}

	public override void onEventBegin( )
	{
		int numItemsRotten = 0;
		
		Adventure adv = Adventure.it ();
		
		//Shared Party Inventory.
		InventoryFixedSize stash = adv.getParty ().getStash ();
		numItemsRotten += consumeItemsInInventory (stash);
		
		//Unit Inventory
		NSMutableArray<int> full_party = adv.getParty ().getFullPartyArray ();
		
		foreach (int warriorType in full_party) 
		{
			// The party array holds ints that are cast to warrior types; a unit the adventure
			// cannot supply comes back null and is skipped.
			Unit unit = adv.getParty().getWarriorUnitFromAdventure((WQWarriorType)warriorType);
			
			if(unit == null)
			{
				continue;
			}
			
			UnitTalentInventory unitInventoryTalent = (UnitTalentInventory)unit.getTalent(UnitTalentInventory.getNameStatic());
			
			if(unitInventoryTalent == null)
			{
				continue;
			}
			
			// Each of the talent's three quality inventories is rolled separately.
			numItemsRotten += consumeItemsInInventory(unitInventoryTalent.getInventory(WQItemQuality.eWQItemQualityFirst));
			numItemsRotten += consumeItemsInInventory(unitInventoryTalent.getInventory(WQItemQuality.eWQItemQualitySuperior));
			numItemsRotten += consumeItemsInInventory(unitInventoryTalent.getInventory(WQItemQuality.eWQItemQualityLegendary));				
		}
		
		// The notice appears only when at least one item spoiled, but requestFinishEvent runs in
		// either case.
		if (numItemsRotten > 0) 
		{

			NSMutableDictionary meEvent = new NSMutableDictionary( );

			meEvent.setObjectforKey( "gen_text_large", "type" );
			meEvent.setObjectforKey( Localisation.GetLocalisedString("EVENT_ROTTEN_TITLE"), "text_header" );
			meEvent.setObjectforKey( Localisation.GetLocalisedString("EVENT_ROTTEN_BODY_1"), "text_body");
			meEvent.setObjectforKey( Localisation.GetLocalisedString("LOC_CONTINUE"), "button_text" );
			meEvent.setObjectforKey( (NSObject)0, "button_event" );

			addEventToChain( meEvent );

		}


		requestFinishEvent ();

	}

	private int consumeItemsInInventory(InventoryFixedSize inventory) 
	{
		
		int numItemsRotten = 0;
		
		for (int i=0; i<inventory.getTotalSlots(); i++) 
		{
			ItemInstance item = inventory.getItemInSlot(i);
			
			if(item == null)
			{
				continue;
			}
			
			string spoilChance = item.getSpoilChance();
			
			// An item with a null or empty spoil chance never spoils.
			if(spoilChance == null || spoilChance.Equals(string.Empty))
			{
				continue;
			}			
			
			float fSpoilChance = spoilChance.floatValue();				

			// Dividing by Int32.MaxValue turns the draw into a fraction to compare with the spoil
			// chance; with a chance of "0.25", a fraction of 0.1 spoils the item and 0.3 keeps it.
			float randomFloat = RandomNumbers.NextNumber() / (float)Int32.MaxValue;

			if(randomFloat < fSpoilChance )
			{
				numItemsRotten ++;
				
				//remove from unit inventory ....and DELETE!.
				
				if(item.isEquipped())
				{
					// The item is unequipped before its slot is cleared and the item deleted.
					item.unequipFromUnit();
				}
				
				ItemSlot owningSlot = item.getOwningItemSlot();
				
				if(owningSlot != null)
				{
					owningSlot.clearSlotAndDeleteItem();				
				}
	
			}
			
		}
		
		return numItemsRotten;
	}
}
