using System.Collections;
using System.Collections.Generic;
using Xunit;

// The events the quests' layouts name: each has its row in the Events table.
public class QuestEventsTests
{
	static readonly string[] s_generators = new string[] {
		"QuestQ01", "QuestQ02", "QuestQ03", "QuestQ04", "QuestQ05", "QuestQ06", "QuestQ07", "QuestQ08",
		"QuestQS01", "QuestQS02", "QuestQS03", "QuestQS04", "QuestQS05", "QuestQS06", "QuestQS07", "QuestQS08",
		"QuestQ25", "QuestBlackReikland", "QuestFirstDungeon", "QuestTutorial" };

	// the layout's keys that hold an event or a list of events (the quest's and the dealt rooms' own)
	static readonly string[] s_eventKeys = new string[] {
		"event_intro", "event_on_discover", "multi_event_on_discover", "completionevents1", "completionevents2",
		"reveal", "multiple_reveal" };

	// Every quest's layout (intro, room reveal and completion events, in its blueprint and its dealt rooms) holds an
	// event read from its row, and each of those ids gives its event again as the game reads it.
	[Fact]
	public void EveryEventAQuestLayoutNamesHasItsRow()
	{
		// The layouts are dealt and their events read inside a new adventure, as the game itself
		// does it.
		BootToNewAdventure();

		foreach (string generator in s_generators)
		{
			// One fresh DungeonCreator for each generator, so no layout is dealt from another's
			// state.
			NSMutableDictionary layout = new DungeonCreator().createDungeonWithCreatorClass(generator);
			Assert.True(layout != null, generator + " made no layout");
			List<int> ids = new List<int>();
			collectEventIDs(generator, layout, ids);
			// A layout that names no events would pass the loop below untested, so an empty walk
			// fails.
			Assert.True(ids.Count > 0, generator + " names no events");
			foreach (int id in ids)
			{
				NSMutableDictionary eventDictionary = EventManager.it().getEventDictionary(id);
				Assert.True(eventDictionary != null, generator + ": no event " + id);
				// The row found must be the one asked for, not just any row.
				Assert.Equal(id, eventDictionary.objectForKey("id").intValue());
			}
		}
	}

	// walks the layout: every value under an event key is an event, read from the table (so it carries its id) or built
	private static void collectEventIDs(string where, object value, List<int> ids)
	{
		NSDictionary dictionary = value as NSDictionary;
		if (dictionary != null)
		{
			foreach (KeyValuePair<string, DictionaryValueItem> pair in dictionary)
			{
				// A null value walks as nothing: it is neither a dictionary nor a list.
				object child = ReferenceEquals(pair.Value, null) ? null : pair.Value.GetObject();
				// Keys outside s_eventKeys are walked too, since the dealt rooms nest there and
				// their own event keys are caught below.
				if (System.Array.IndexOf(s_eventKeys, pair.Key) >= 0)
				{
					collectEvents(where + "/" + pair.Key, child, ids);
				}
				else
				{
					collectEventIDs(where + "/" + pair.Key, child, ids);
				}
			}
			return;
		}
		IList list = value as IList;
		if (list != null)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				collectEventIDs(where + "[" + i + "]", list[i], ids);
			}
		}
	}

	/// <summary>
	/// An event key's value is a list (walked, nested lists too) or one event dictionary; anything
	/// else, null included, fails the test.
	/// </summary>
	private static void collectEvents(string where, object value, List<int> ids)
	{
		IList list = value as IList;
		if (list != null)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				collectEvents(where + "[" + i + "]", list[i], ids);
			}
			return;
		}
		NSDictionary eventDictionary = value as NSDictionary;
		Assert.True(eventDictionary != null, where + ": an event with no row");
		// events the code builds itself (GlobalMembersEventHelper) have a type and no row
		if (eventDictionary.objectForKey("id").GetObject() == null)
		{
			Assert.True(eventDictionary.objectForKey("type").GetObject() != null, where + ": an event with neither row nor type");
			return;
		}
		// An id may repeat across rooms, and each repeat is simply checked again.
		ids.Add(eventDictionary.objectForKey("id").intValue());
	}

	// a new game in the first slot as the opening screen makes it (slot chosen, OverlayCreateParty.createNewSave, then unloadGameView)
	private static void BootToNewAdventure()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.NewAdventure("Dungeon Party");
	}
}
