using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Start and session: boot, main menu, checkpoints, pause and death (shared/JOBS.md 1-6).</summary>
public class SessionTests : GameTest
{
	[Fact]
	public void BootGoesThroughLoadingToTheSplashOfTheSavedCheckpoint()
	{
		File.WriteAllText(Path.Combine(dataPath, "Savefile.json"), "{\"Progression\":21,\"Current\":21}");
		Host.Start(0);
		RunUntil(() => ActiveScene == "Loading");
		RunUntil(() => ActiveScene == "Splash2");
		Assert.NotNull(Object.FindObjectOfType<SplashScreenGDC2016>());
		Assert.True(Object.FindObjectOfType<MainMenuPanel>().gameObject.activeInHierarchy);
		Assert.Empty(Host.Exceptions);
	}
}
