using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start and its menus (jobs M1-M7), played from the example's title scene.</summary>
public class StartTests
{
	// A profile left on disk by an earlier session, chosen last.
	static void Saved(string name)
	{
		Directory.CreateDirectory(ProfileManager.ProfilesPath + name);
		File.WriteAllText(Paths.GameAppDataPath + "lastprofile.txt", name);
	}

	static void Start()
	{
		TitleScene.Start();
		Engine.Run(1f);
	}

	[Fact]
	public void StartShowsTheMainMenu()
	{
		Scene.Fresh();
		Saved("Ann");
		Start();
		foreach (string b in new[] { "Play", "Profiles", "Options", "Exit", "Not you?" })
			Assert.Equal("Button", Engine.FindControl(b).Kind);
		Assert.NotNull(Engine.FindControl("Ann"));
		Assert.Equal("Title", Application.loadedLevelName);
	}
}
