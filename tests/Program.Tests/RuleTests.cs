using UnityEngine;
using Xunit;

/// <summary>Rules of the game's own helper classes that can break on their own.</summary>
public class RuleTests
{
	[Fact]
	public void EscapeStringsBecomeTheirCharacters()
	{
		Assert.Equal("a\nb\tc\\d \\x", @"a\nb\tc\\d \x".InterpretEscapeStrings());
	}

	[Fact]
	public void MusicFollowsTheHighestPriorityAndCancellingBringsBackTheNext()
	{
		Scene.Fresh();
		AudioClip title = new AudioClip("title", 60f), boss = new AudioClip("boss", 60f);
		AudioRequest low = AudioManager.PlayBGM(title, 0);
		AudioRequest high = AudioManager.PlayBGM(boss, 5);
		AudioManager.PlayBGM(title, 1);
		Engine.Frame();
		AudioSource music = GameObject.Find("AudioManager").GetComponents<AudioSource>()[0];
		Assert.Same(boss, music.clip);
		AudioManager.CancelBGM(high);
		Engine.Frame();
		Assert.Same(title, music.clip);
		Assert.True(music.isPlaying);
		AudioManager.CancelBGM(title);
		Engine.Frame();
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void ASavedProfileLoadsBackItsVariablesAndAnUnreadableOneIsCorrupted()
	{
		Scene.Fresh();
		Engine.Build(() => Scene.States());
		StateString location = StateManager.CurrentLocationVar();
		UserProfile anna = ProfileManager.CreateProfile("Anna");
		Assert.Null(ProfileManager.CreateProfile("anna"));
		ProfileManager.CurrentProfile = anna;
		location.Value = "Harbour\\n2\nroom";
		anna.Save();
		location.Value = string.Empty;

		ProfileManager.RefreshProfiles();
		ProfileManager.CurrentProfile = ProfileManager.GetLastProfile();
		Assert.Equal("Anna", ProfileManager.CurrentProfile.Name);
		Assert.Equal("Harbour\\n2\nroom", location.Value);

		System.IO.File.WriteAllText(System.IO.Path.Combine(anna.Folder, "vars.txt"), "5\nonly one\n");
		ProfileManager.RefreshProfiles();
		Assert.True(ProfileManager.Profiles[0].Corrupted);
	}

	[Fact]
	public void RichTextTagsAreStrippedAndTheirStylesKeptFromTheirOffsets()
	{
		RichTextMarkup.Parser parser = new RichTextMarkup.Parser();
		parser.Parse("a<b>b<color=red>c</color></b><i>d</b>");
		Assert.Equal("abcd</b>", parser.PostParseText);
		RichTextMarkup.Markup at = new RichTextMarkup.Markup();
		RichTextMarkup.Markup.GetActiveMarkup(at, 2, parser.AllMarkup);
		Assert.Equal(FontStyle.Bold, at.FontStyle);
		Assert.Equal(new Color32(255, 0, 0, 255), at.Color32.Value);
		RichTextMarkup.Markup.GetActiveMarkup(at, 3, parser.AllMarkup);
		Assert.Equal(FontStyle.Italic, at.FontStyle);
		Assert.Null(at.Color32);
	}
}
