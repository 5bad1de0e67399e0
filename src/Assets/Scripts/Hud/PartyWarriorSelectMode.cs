/// <summary>
/// Two modes a warrior picker runs in: party selection or adventurers guild.
/// </summary>
public enum PartyWarriorSelectMode
{
	ePartySelectMode = 0,
	eAdventurersGuildMode,
}
