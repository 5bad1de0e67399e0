/*
 * Tests of the bridge layer: its format strings, where bare % and %s take string arguments, %i
 * takes integers and %0.f rounds floats; lookups of missing dictionary keys; and how a layout's
 * named children bind to a controller's fields.
 */
using UnityEngine;
using Xunit;

public class BridgeTests
{
	[Fact]
	public void StringWithFormatTakesThePortsFormats()
	{
		Assert.Equal("Room 3 of 12", NSString.stringWithFormat("Room %i of %i", 3, 12));
		// A bare % placeholder takes the string argument.
		Assert.Equal("Bob has 5 gold", NSString.stringWithFormat("% has %i gold", "Bob", 5));
		Assert.Equal("07:05", NSString.stringWithFormat("%02i:%02i", 7, 5));
		// %0.f prints no decimals, so 2.4f becomes "2".
		Assert.Equal("2", NSString.stringWithFormat("%0.f", 2.4f));
		Assert.Equal("file.link", NSString.stringWithFormat("%s.link", "file"));
		Assert.Equal("a.b", NSString.stringWithFormat("%.%", "a", "b"));
		// The one argument passed as an object array fills the %1 placeholder.
		Assert.Equal(" AND is_objective=1", NSString.stringWithFormat(" AND is_objective%1", new object[] { "=" }));
	}

	[Fact]
	public void MissingDictionaryKeysAnswerNull()
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		dict.setObjectforKey(NSNumber.numberWithInt(4), "count");

		Assert.True(dict.objectForKey("absent") == null);
		// A missing key compares equal to null yet still answers intValue() with 0.
		Assert.Equal(0, dict.objectForKey("absent").intValue());
		Assert.Equal(4, dict.objectForKey("count").intValue());
		Assert.Equal(4, ((NSNumber)dict.objectForKey("count")).intValue());
	}

	// A layout's child named like a field that holds no view (the turn counter's m_isCounting) binds nothing, and the
	// children after it still bind to their views
	[Fact]
	public void ALayoutChildNamedLikeAFieldThatHoldsNoViewIsPassedOver()
	{
		GameObject root = new GameObject("OverlayTurnCounter");
		UIView view = new UIView(root.AddComponent<UIWidget>());
		GameObject counting = new GameObject("m_isCounting");
		counting.AddComponent<UIWidget>();
		counting.transform.parent = root.transform;
		GameObject turns = new GameObject("m_turnsRemaining");
		turns.AddComponent<UILabel>();
		turns.transform.parent = root.transform;

		UIViewController.SetReflectedFieldValues(new OverlayTurnCounter(), root.transform, view);

		// Only the m_turnsRemaining label becomes a subview.
		Assert.Single(view.subviews);
		Assert.IsType<ELROREL.UILabel>(view.subviews[0]);
	}
}
