/*
 * Checks library code that needs no scene: Localization's lookups and its number and time formats,
 * FriendPlayerData.ToXML, and the once-only callbacks of the alert delegates. Only
 * LocalizationTests derives from PlayerTest, whose Run reads back the warnings that Localization
 * logs.
 */
using System;
using UnityEngine;
using Xunit;

public class LocalizationTests : PlayerTest
{
	[Fact]
	public void LoadReadsUniversalThenTheLanguage()
	{
		Localization.Load("en");

		Assert.Equal("Play now", Localization.Get("BUTTON_PLAY"));
		Assert.Equal("Snoopy's Detective Puzzle", Localization.Get("GAME_TITLE"));
		Assert.Equal("Well done!\nLevel complete", Localization.Get("LEVEL_WON"));
		Assert.Equal("1 + 1 = 2", Localization.Get("HINT"));
		// An empty Run reads the log, which gains a warning only after a missing key is looked up,
		// and that lookup itself returns an empty string.
		Assert.DoesNotContain("Warning", Run());
		Assert.Equal("", Localization.Get("NO_SUCH_KEY"));
		Assert.Contains("Warning: Localization Error! Key not found: NO_SUCH_KEY", Run());
	}

	[Fact]
	public void NumbersAreGroupedByThousandsInEnglishOnly()
	{
		Localization.Load("en");
		Assert.Equal("1,234,567", Localization.Get(1234567));
		Assert.Equal("999", Localization.Get(999));
		Assert.Equal("1,000", Localization.Get(1000));

		// prefix is static, so it is set back to en for the code that runs afterwards.
		Localization.prefix = "fr";
		Assert.Equal("1234567", Localization.Get(1234567));
		Localization.prefix = "en";
	}

	[Fact]
	public void TimeSpansShowTheirLargestUnits()
	{
		Localization.Load("en");
		// By default the two largest units show, with blank padding when only seconds are left;
		// passing 3 asks for three units, and a span of days uses the colon form.
		Assert.Equal("   \t07<size=55>S</size>", Localization.Get(TimeSpan.FromSeconds(7)));
		Assert.Equal("03<size=55>M</size>\t07<size=55>S</size>", Localization.Get(new TimeSpan(0, 3, 7)));
		Assert.Equal("02<size=55>H</size>\t03<size=55>M</size>", Localization.Get(new TimeSpan(2, 3, 7)));
		Assert.Equal("02<size=55>H</size>\t03<size=55>M</size>\t07<size=55>S</size>", Localization.Get(new TimeSpan(2, 3, 7), 3));
		Assert.Equal("01: 02:03:07", Localization.Get(new TimeSpan(1, 2, 3, 7)));
	}
}

public class FriendPlayerDataTests
{
	[Fact]
	public void ToXMLGivesThePlayersSixElements()
	{
		FriendPlayerData data = new FriendPlayerData { id = "42", name = "Linus", level = 7, stars = 12, score = 3400 };
		// Fields are joined by newlines, and a missing avatar leaves its element empty.
		Assert.Equal("<id>42</id>\n<name>Linus</name>\n<avatar></avatar>\n<level>7</level>\n<stars>12</stars>\n<score>3400</score>", data.ToXML());

		data.avatar = new Texture2D { name = "linus.png" };
		Assert.Contains("<avatar>linus.png</avatar>", data.ToXML());
	}
}

public class AlertDelegateTests
{
	[Fact]
	public void DismissingRunsTheOKCallbackOnce()
	{
		int ok = 0;
		AlertViewDelegate alert = new AlertViewDelegate(() => ok++);
		alert.DidDismissWithButtonIndex(null, 0);
		alert.DidDismissWithButtonIndex(null, 0);
		Assert.Equal(1, ok);
	}

	[Fact]
	public void YesNoButtonsRunTheirCallbackOnce()
	{
		int ok = 0;
		int cancel = 0;
		YesNoPopupDelegate popup = new YesNoPopupDelegate(() => ok++, () => cancel++);
		// Index 2 runs neither callback, and however often the buttons and Cancel are used
		// afterwards, each callback runs once.
		popup.DidDismissWithButtonIndex(null, 2);
		Assert.Equal(0, ok + cancel);
		popup.DidDismissWithButtonIndex(null, 1);
		popup.DidDismissWithButtonIndex(null, 1);
		popup.DidDismissWithButtonIndex(null, 0);
		popup.Cancel(null);
		Assert.Equal(1, ok);
		Assert.Equal(1, cancel);

		popup = new YesNoPopupDelegate(() => ok++, () => cancel++);
		// On a new popup, Cancel followed by index 0 adds just one cancel call.
		popup.Cancel(null);
		popup.DidDismissWithButtonIndex(null, 0);
		Assert.Equal(2, cancel);
	}
}
