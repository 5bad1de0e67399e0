/// <summary>
/// Appending a race just before Count keeps existing numbers. Inserting one earlier shifts every
/// later race and Count.
/// </summary>
public enum WQRace
{
	eWQRaceNone = 0,		//No race...

	eWQRaceHuman = 1,		//starts enum at 1 ARGH
	eWQRaceElf,				// 2
	eWQRaceDwarf,			// 3
	eWQRaceHalfling,		// 4
	eWQRaceOrc,				// 5
	eWQRaceGoblin,			// 6
	eWQRaceCritter,			// 7
	eWQRaceSkaven,			// 8
	eWQRaceOgre,			// 9
	eWQRaceVampires,		//10
			
	eWQRaceCount,			//11  entry needed to replace the hardcoded '11' in the sql files          
}
