/*
 * Checks the sliding-window counters IntFrequency and TimeFrequency, and PlayerScore's ASCII-name
 * test, without loading any scene.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RulesTests
{
	[Fact]
	public void IntFrequencyCountsEventsInsideTheWindow()
	{
		var f = new IntFrequency(3);
		Assert.True(f.IsEmptyAt(0));
		f.AddEvent(1); f.AddEvent(2); f.AddEvent(2); f.AddEvent(4);
		Assert.Equal(3, f.GetFrequency(4));   // above 4 - 3: the 2, 2 and 4
		// At 6 the window keeps events above 3, so only the 4 is left; at 7 none is left.
		Assert.Equal(1, f.GetFrequency(6));
		Assert.True(f.IsEmptyAt(7));
		for (int i = 0; i < 1200; i++) f.AddEvent(10 + i);
		// After 1200 more events, the window at 1209 keeps those above 1206: 1207, 1208 and 1209.
		Assert.Equal(3, f.GetFrequency(1209));
	}

	[Fact]
	public void TimeFrequencyCountsEventsOfTheLastSeconds()
	{
		Host.Reset();
		var f = new TimeFrequency(1);
		f.AddEvent();
		Host.Run(0.5f);
		f.AddEvent();
		Assert.Equal(2, f.GetFrequency());
		// At 1.1 s the first event is more than 1 s old and drops out; 0.5 s later the second one
		// does too.
		Host.Run(0.6f);
		Assert.Equal(1, f.GetFrequency());
		Host.Run(0.5f);
		Assert.True(f.IsEmptyCurrently());
	}

	[Fact]
	public void PlayerScoreTellsAsciiNames()
	{
		var s = new PlayerScore();
		Assert.True(s.isAsciiName);
		s.name = "John Smith";
		Assert.True(s.isAsciiName);
		s.name = "Иван";
		Assert.False(s.isAsciiName);
		s.name = null;
		Assert.True(s.isAsciiName);
	}
}
