/*
 * Checks dialogue playback, subtitle slots, queueing and abort, tape-loop refusal, language
 * switching, tutorial hints, the dialogue zone and the sneak watcher by driving the game through
 * Host. Most tests start a level through Level, then advance simulated time and assert on
 * DialogueSystem's subtitle slots and UnfabricManager's active events. Tests that repoint
 * Resources.root depend on Dispose to put it back.
 */
using System.Linq;
using CinemaDirector;
using RogoDigital.Lipsync;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Label = TextLanguageSupport.TextLabel;

/// <summary>Dialogue, subtitles and localised text (shared/JOBS.md 23-24).</summary>
public class StoryTests : GameTest, System.IDisposable
{
	/// <summary>
	/// Line keys used throughout; their expected subtitle text is the language tag, the key and "
	/// subtitle", as the first test asserts.
	/// </summary>
	const string Mother = "stage001_mother_in_game_018", Espen = "stage001_espen_in_game_017";
	/// <summary>
	/// Captured once when the type loads, so Dispose can restore the root after a test such as
	/// WithoutASubtitleFileTheDatabaseIsEmpty changes it.
	/// </summary>
	static readonly string shippedResources = Resources.root;


	/// <summary>
	/// Declared new with IDisposable listed again, so a call through the interface reaches this
	/// method, which restores the root before the base cleanup runs.
	/// </summary>
	public new void Dispose() { Resources.root = shippedResources; base.Dispose(); }

	/// <summary>
	/// Returns the singleton only after StartLevel, so callers get the instance that level set up.
	/// </summary>
	static DialogueSystem Level(int group)
	{
		StartLevel(group);
		return DialogueSystem.Instance;
	}

	/// <summary>
	/// Keeps slot order, which is why the first test expects Mother's subtitle before Espen's.
	/// </summary>
	static string[] Shown(DialogueSystem ds) { return ds.SubtitleLocations.Where(s => s.InUse).Select(s => s.text).ToArray(); }

	/// <summary>
	/// The hint is looked up by the path TutorialHints plus the label's string form; the cast
	/// throws if that object has no RectTransform.
	/// </summary>
	static RectTransform Hint(Label label) { return (RectTransform)GameObject.Find("TutorialHints/" + label).transform; }

	[Fact]
	public void ALineSoundsAtItsLocationAndShowsItsSubtitlesForTheirDuration()
	{
		DialogueSystem ds = Level(0);
		GameObject mother = Object.FindObjectOfType<PlayDialogueOnStay>().Dialoguetarget.gameObject;
		bool called = false;
		// This line carries a location and a callback, while Espen's has neither and plays
		// alongside it rather than waiting.
		DialogueSystem.PlayRequest line = DialogueSystem.PlayDialogue(Mother, location: mother, callback: () => called = true);
		DialogueSystem.PlayRequest other = DialogueSystem.PlayDialogue(Espen);
		// At 1.5 seconds both lines must still be running, so both subtitle slots are filled.
		Host.RunSeconds(1.5f);
		Assert.True(line.started && !line.finished && UnfabricManager.IsEventActive(Mother, mother));
		Assert.Equal(new[] { "[ENG] " + Mother + " subtitle", "[ENG] " + Espen + " subtitle" }, Shown(ds));
		// Once Mother's line ends, its callback has fired, Espen's line is done and every slot is
		// empty.
		RunUntil(() => line.finished, 60);
		Assert.True(called && other.finished);
		Assert.Empty(Shown(ds));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AQueuedLineWaitsForTheOnePlaying()
	{
		Level(0);
		DialogueSystem.PlayRequest first = DialogueSystem.PlayDialogue(Mother);
		DialogueSystem.PlayRequest queued = DialogueSystem.PlayDialogue(Espen, waitInQueue: true);
		Host.RunSeconds(1.5f);
		// A line that waits in the queue must not start while another line plays.
		Assert.False(queued.started);
		RunUntil(() => queued.started, 60);
		Assert.True(first.finished);
	}

	[Fact]
	public void AbortStopsTheLinesDropsTheQueueAndClearsTheSlots()
	{
		DialogueSystem ds = Level(0);
		DialogueSystem.PlayRequest line = DialogueSystem.PlayDialogue(Mother);
		DialogueSystem.PlayRequest queued = DialogueSystem.PlayDialogue(Espen, waitInQueue: true);
		// One step lets the first line start before the abort.
		Host.Step();
		DialogueSystem.AbortDialogue();
		// Slots are cleared at the moment of the abort, not on a later frame.
		Assert.All(ds.SubtitleLocations, s => Assert.True(!s.InUse && s.text == ""));
		Host.Run(3);
		Assert.True(line.finished && !UnfabricManager.IsEventActive(Mother));
		// The extra three seconds show that the queued line was dropped rather than delayed.
		Host.RunSeconds(3f);
		Assert.False(queued.started);
	}

	[Fact]
	public void ATapeLineOncePlayedIsRefusedTheNextTime()
	{
		Level(0);
		Assert.NotNull(DialogueSystem.PlayDialogue(Mother, useTapeLoop: true));
		Host.RunSeconds(3f);
		// A second tape-loop request for the same key returns null, yet a plain request for it is
		// still accepted.
		Assert.Null(DialogueSystem.PlayDialogue(Mother, useTapeLoop: true));
		Assert.NotNull(DialogueSystem.PlayDialogue(Mother));
	}

	[Fact]
	public void ChangingTheSubtitleLanguageReloadsSubtitlesAtTheNextLineAndRelabelsTexts()
	{
		DialogueSystem ds = Level(0);
		DialogueDatabase english = ds.database;
		Text walk = Hint(Label.WalkTutorialKeyboard).GetComponentInChildren<Text>();
		Assert.Equal("hold WASD to walk", walk.text);
		Assert.Equal("read", InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.READ));
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.NOR;
		// Labels change as soon as the setting changes, but the database is swapped only at the
		// next PlayDialogue, as the next lines check.
		Assert.Equal("trykk WASD for å gå", walk.text);
		Assert.Equal("les", InteractionDescription.GetDescription(InteractionDescription.DescriptionTypes.READ));
		Assert.Same(english, ds.database);
		DialogueSystem.PlayDialogue(Mother);
		Assert.NotSame(english, ds.database);
		Assert.Equal(new[] { "[NOR] " + Mother + " subtitle" }, Shown(ds));
	}

	[Fact]
	public void TheTutorialHintsSlideInOneAtATimeUntilTheirControlIsUsed()
	{
		Level(0);
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.NOR;
		RectTransform walk = Hint(Label.WalkTutorialKeyboard), sneak = Hint(Label.SneakTutorialKeyboard);
		// An x of 400 means the hint is on screen and 0 means it is hidden; sneak stays at 0 while
		// walk is shown.
		RunUntil(() => walk.anchoredPosition.x == 400f, 120);
		Assert.Equal(0f, sneak.anchoredPosition.x);
		RunUntil(() => sneak.anchoredPosition.x == 400f, 900);
		Assert.Equal("hold CTRL for å snike", sneak.GetComponentInChildren<Text>().text);
		// Using the control the hint teaches sends it back to 0.
		Press(80, KeyCode.LeftControl);
		Assert.Equal(0f, sneak.anchoredPosition.x);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AHintDisabledOnScreenLetsTheNextOneShow()
	{
		Level(0);
		RectTransform walk = Hint(Label.WalkTutorialKeyboard), sneak = Hint(Label.SneakTutorialKeyboard);
		RunUntil(() => walk.anchoredPosition.x == 400f, 120);
		// Disabling the hint on screen must not stall the sequence.
		walk.gameObject.SetActive(false);
		RunUntil(() => sneak.anchoredPosition.x == 400f, 120);
	}

	[Fact]
	public void ALabelShowsItsOwnTextInTheChosenLanguage()
	{
		GameSettings.Instance.SubtitleLanguage = GameSettings.subtitleType.NOR;
		TextLanguageSupport text = null;
		// Label is set inside Build, and the text must already be in Norwegian afterwards.
		Host.Build(() => (text = new GameObject("Label").AddComponent<TextLanguageSupport>()).Label = Label.TorchTutorialGamepad);
		Assert.Equal("trykk X for å veive fakkelen", text.GetComponent<Text>().text);
	}

	[Fact]
	public void TheDialogueZonePlaysItsClipsWhileThePlayerStaysAndPausesWhenHeLeaves()
	{
		Level(0);
		Transform player = Object.FindObjectOfType<Player>().transform;
		GameObject mother = Object.FindObjectOfType<PlayDialogueOnStay>().Dialoguetarget.gameObject;
		// z = 10 puts the player inside the zone, and the origin puts him outside it.
		player.position = new Vector3(0f, 0f, 10f);
		RunUntil(() => UnfabricManager.IsEventActive("stage001_mother_in_game_012", mother), 30);
		Host.RunSeconds(1.5f);
		Assert.True(mother.GetComponentInChildren<LipSync>().isPlaying && mother.GetComponent<Animator>().GetLayerWeight(2) > 0.5f);
		player.position = Vector3.zero;
		Host.RunSeconds(5f);
		// After the player leaves, the next clip (013) does not start; it starts only when he
		// comes back.
		Assert.False(UnfabricManager.IsEventActive("stage001_mother_in_game_013"));
		player.position = new Vector3(0f, 0f, 10f);
		RunUntil(() => UnfabricManager.IsEventActive("stage001_mother_in_game_013", mother), 30);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheSneakWatcherPlaysTheFailureOnlyOnceThePlayerIsSeenInFront()
	{
		Level(1);
		Transform player = Object.FindObjectOfType<Player>().transform;
		Cutscene failure = Object.FindObjectOfType<SneakTutorial>().failure;
		// At x = 2 the watcher does not see the player; at x = 14 it does.
		player.position = new Vector3(2f, 0f, 30f);
		Host.RunSeconds(3f);
		Assert.Equal(0f, failure.RunningTime);
		player.position = new Vector3(14f, 0f, 30f);
		RunUntil(() => failure.RunningTime > 0f, 120);
	}

	[Fact]
	public void TheSneakWatcherSeesAPlayerStraightAheadAtAnyHeading()
	{
		Level(0);
		Player player = Object.FindObjectOfType<Player>();
		SneakTutorial watcher = new GameObject("Watcher").AddComponent<SneakTutorial>();
		watcher.Player = player;
		watcher.failure = new GameObject("Failure").AddComponent<Cutscene>();
		watcher.failure.Duration = 2f;
		// A small heading of 4 degrees, with the watcher placed 3 units behind the player along
		// its own forward, so the player is straight ahead.
		watcher.transform.rotation = Quaternion.Euler(0f, 4f, 0f);
		watcher.transform.position = player.transform.position - watcher.transform.forward * 3f;
		RunUntil(() => watcher.failure.RunningTime > 0f, 60);
	}

	[Fact]
	public void WithoutASubtitleFileTheDatabaseIsEmpty()
	{
		Resources.root = dataPath;
		DialogueSystem ds = null;
		Host.Build(() => (ds = new GameObject("DialogueSystem").AddComponent<DialogueSystem>()).debugFileIO = false);
		Assert.Empty(ds.database.allDialogueObjects);
	}

	[Fact]
	public void ALineWithoutSubtitlesStillPlays()
	{
		// A one-second clip (8000 samples at 8000 Hz) with a key that has no subtitle entry.
		Resources.Register("Dialogue/ENG/stage000_unlisted", () => AudioClip.Create("stage000_unlisted", 8000, 1, 8000, false));
		DialogueSystem ds = Level(0);
		bool called = false;
		DialogueSystem.PlayRequest line = DialogueSystem.PlayDialogue("stage000_unlisted", callback: () => called = true);
		Host.Step();
		Assert.True(UnfabricManager.IsEventActive("stage000_unlisted") && Shown(ds).Length == 0);
		RunUntil(() => called, 90);
	}
}
