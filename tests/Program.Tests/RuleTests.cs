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
}
