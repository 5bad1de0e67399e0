/// <summary>
/// Named ListHelper of JournalEntry, adding no members of its own.
/// </summary>
public class JournalEntryList : ListHelper<JournalEntry> {
}
