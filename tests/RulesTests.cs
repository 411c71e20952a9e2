using System;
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
		Assert.Equal(1, f.GetFrequency(6));
		Assert.True(f.IsEmptyAt(7));
		for (int i = 0; i < 1200; i++) f.AddEvent(10 + i);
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
		Host.Run(0.6f);
		Assert.Equal(1, f.GetFrequency());
		Host.Run(0.5f);
		Assert.True(f.IsEmptyCurrently());
	}

	[Fact]
	public void BoostersPriceEachUpgradeAndStopAtTheLast()
	{
		var b = new Booster("lives", new[] { 100, 125 });
		Assert.Equal(100, b.boosterCost);
		b.upgradeIndex = 2;
		Assert.False(b.canUpgrade);
		Assert.Equal(0, b.boosterCost);

		var t = new TimeLimitedBooster("shield", new[] { 35, 100 }, new[] { 3.5f, 4f, 4.5f });
		Assert.Equal(3.5f, t.boosterValue);
		Assert.Equal(4f, t.nextBoosterValue);
		t.upgradeIndex = 2;
		Assert.Equal(4.5f, t.boosterValue);
		Assert.Equal(0f, t.nextBoosterValue);
		Assert.Throws<UnityException>(() => new TimeLimitedBooster("x", new[] { 1, 2 }, new[] { 1f, 2f }));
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

	[Fact]
	public void CoinsProductGivesTheSpecialCountOnlyDuringAnOffer()
	{
		var p = new CoinsProduct("stack", "Stack", 2500) { specialCount = 4000 };
		Assert.Equal(2500, p.buyCount);
		p.isSpecial = true;
		Assert.Equal(4000, p.buyCount);
	}
}
