/*
 * Each test checks one part of the game's data handling against known values. The first writes a
 * nested save dictionary with FileSaver and reads it back through FileLoader under the same file
 * name. The second reads a database query through SQLResult, both by column and as a row
 * dictionary. The third gives dice strings to DiceMaths, with DiceMaths.initialise called before
 * DiceMaths.it() is used.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The rules the start rests on: saves, the database, dice. The game is booted so that they run as the game sets them up.
public class DataTests
{
	[Fact]
	public void SaveDictionaryComesBackEqualThroughTheEncryptedFile()
	{
		GameRunner.Boot();
		NSMutableDictionary party = new NSMutableDictionary();
		party.setObjectforKey("Iron Company", "name");
		party.setObjectforKey(NSNumber.numberWithInt(250), "gold");
		party.setObjectforKey(NSNumber.numberWithFloat(0.5f), "scale");
		party.setObjectforKey(NSNumber.numberWithBool(true), "tutorial");
		// The trailing null is not stored as an item: the last check expects exactly Axe and Bow
		// back.
		party.setObjectforKey(NSMutableArray.arrayWithObjects("Axe", "Bow", null), "items");
		NSMutableDictionary save = new NSMutableDictionary();
		save.setObjectforKey(party, "party");
		save.setObjectforKey(NSNumber.numberWithInt(3), "version");

		new FileSaver(save).saveFile("slot.local");
		string onDisk = File.ReadAllText(Path.Combine(Application.persistentDataPath, "slot.local"));
		// The raw file must not hold the party name as plain text, while the loaded copy below
		// must give it back unchanged.
		Assert.DoesNotContain("Iron Company", onDisk);

		FileLoader loader = new FileLoader();
		loader.loadFromFile("slot.local");
		NSMutableDictionary loaded = loader.getDictionary();
		NSMutableDictionary loadedParty = (NSMutableDictionary)loaded.objectForKey("party");
		Assert.Equal(3, loaded.objectForKey("version").intValue());
		Assert.Equal("Iron Company", (string)loadedParty.objectForKey("name"));
		Assert.Equal(250, loadedParty.objectForKey("gold").intValue());
		// Exact float equality holds here because 0.5 is exactly representable as a float.
		Assert.Equal(0.5f, loadedParty.objectForKey("scale").floatValue());
		Assert.True(loadedParty.objectForKey("tutorial").boolValue());
		Assert.Equal(new object[] { "Axe", "Bow" }, ((NSMutableArray)loadedParty.objectForKey("items")).ToArray());
	}

	[Fact]
	public void DatabaseRowsReadThroughSQLResultAsTheGameReadsThem()
	{
		GameRunner.BootToOpeningScreen();

		// The rows are ordered by id, so row 0 is expected to be the one with id 1.
		SQLResult types = new SQLResult(Database.it().queryDatabase("SELECT * FROM ExpansionPackTypes ORDER BY id"));
		Assert.True(types.getRowCount() > 0);
		Assert.Equal(1, types.intForColumn(0, "id"));
		Assert.Equal("Warriors", types.stringForColumn(0, "DISPLAY_NAME"));
		NSMutableDictionary row = types.getSQLRow(0);
		// The same column is named DISPLAY_NAME when read through stringForColumn, and
		// display_name as a key of the dictionary from getSQLRow.
		Assert.Equal("Warriors", (string)row.objectForKey("display_name"));
	}

	[Fact]
	public void DiceStringsRollWithinTheirBoundsAndModes()
	{
		DiceMaths.initialise();
		int min = 0, max = 0;
		// 2D6+1 spans 1+1+1 = 3 up to 6+6+1 = 13, and the minimum and maximum roll modes must land
		// on those same bounds.
		DiceMaths.it().getResultBoundsFromString("2D6+1", ref min, ref max);
		Assert.Equal(3, min);
		Assert.Equal(13, max);
		Assert.Equal(3, DiceMaths.it().getResultFromString("2D6+1", DiceRollMode.eDiceRollMinimum));
		Assert.Equal(13, DiceMaths.it().getResultFromString("2D6+1", DiceRollMode.eDiceRollMaximum));
		// 1D6x10 multiplies the die by ten, so its maximum is 6 × 10 = 60; a bare number such as 4
		// rolls as itself.
		Assert.Equal(60, DiceMaths.it().getResultFromString("1D6x10", DiceRollMode.eDiceRollMaximum));
		Assert.Equal(4, DiceMaths.it().getResultFromString("4"));
		// Fifty random rolls of D3 must each fall between 1 and 3, the range of a single
		// three-sided die.
		for (int i = 0; i < 50; ++i)
		{
			int roll = DiceMaths.it().getResultFromString("D3");
			Assert.InRange(roll, 1, 3);
		}
	}
}
