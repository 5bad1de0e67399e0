using Xunit;

public class BridgeTests
{
	[Fact]
	public void StringWithFormatTakesThePortsFormats()
	{
		Assert.Equal("Room 3 of 12", NSString.stringWithFormat("Room %i of %i", 3, 12));
		// A bare % takes the next argument whatever its type.
		Assert.Equal("Bob has 5 gold", NSString.stringWithFormat("% has %i gold", "Bob", 5));
		Assert.Equal("07:05", NSString.stringWithFormat("%02i:%02i", 7, 5));
		Assert.Equal("2", NSString.stringWithFormat("%0.f", 2.4f));
		Assert.Equal("file.link", NSString.stringWithFormat("%s.link", "file"));
		// Each % takes the arguments in turn: "a", then "b".
		Assert.Equal("a.b", NSString.stringWithFormat("%.%", "a", "b"));
		// %1 takes the first argument of the array.
		Assert.Equal(" AND is_objective=1", NSString.stringWithFormat(" AND is_objective%1", new object[] { "=" }));
	}

	[Fact]
	public void MissingDictionaryKeysAnswerNull()
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		dict.setObjectforKey(NSNumber.numberWithInt(4), "count");

		Assert.True(dict.objectForKey("absent") == null);
		// A missing key compares equal to null yet still answers 0 to intValue, so counts can be
		// read without a null check.
		Assert.Equal(0, dict.objectForKey("absent").intValue());
		Assert.Equal(4, dict.objectForKey("count").intValue());
		Assert.Equal(4, ((NSNumber)dict.objectForKey("count")).intValue());
	}
}
