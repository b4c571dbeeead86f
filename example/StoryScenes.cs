using System.Collections.Generic;
using System.Linq;
using RogoDigital.Lipsync;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>
	/// Dialogue, subtitles and localised text in the levels (shared/JOBS.md 23-24): every level holds the dialogue
	/// system with three subtitle slots; level 0 the keyboard tutorial hints at the start and a dialogue zone by the
	/// mother, level 1 the sneak tutorial's watcher beside the path.
	/// </summary>
	static void Story(int group, Player player)
	{
		GameObject canvas = StoryUI("Subtitles", null);
		DialogueSystem dialogue = New("DialogueSystem").AddComponent<DialogueSystem>();
		dialogue.debugFileIO = false;
		for (int i = 0; i < 3; i++) dialogue.SubtitleLocations.Add(StoryUI("Subtitle" + i, canvas.transform).AddComponent<SubtitleLocation>());
		if (group == 0)
		{
			StoryHints(player);
			StoryZone(player, new Vector3(0f, 0f, 10f), "stage001_mother_in_game_012", "stage001_mother_in_game_013");
		}
		if (group == 1) StoryWatcher(player, new Vector3(8f, 0f, 30f));
	}

	static GameObject StoryUI(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>The hints slide in one after another when the player stands in the start zone (an event sends Activate).</summary>
	static void StoryHints(Player player)
	{
		GameObject canvas = StoryUI("TutorialHints", null);
		EventPlay start = New("TutorialZone", null, new Vector3(0f, 1f, 0f)).AddComponent<EventPlay>();
		start.gameObject.AddComponent<BoxCollider>().size = new Vector3(6f, 3f, 6f);
		start.requirements = new List<EventTriggerRequirement> { new EventTriggerRequirement { Actors = { player.gameObject } } };
		start.eventsToPlay = new List<EventStep>();
		var hints = new Dictionary<TextLanguageSupport.TextLabel, PlayerInput.Buttons[]>
		{
			{ TextLanguageSupport.TextLabel.WalkTutorialKeyboard, new PlayerInput.Buttons[0] },
			{ TextLanguageSupport.TextLabel.SneakTutorialKeyboard, new[] { PlayerInput.Buttons.GAME_SNEAK } },
			{ TextLanguageSupport.TextLabel.RunTutorialKeyboard, new[] { PlayerInput.Buttons.GAME_SPRINT } },
			{ TextLanguageSupport.TextLabel.FlashlightTutorialKeyboard, new[] { PlayerInput.Buttons.GAME_FLASHLIGHT } }
		};
		foreach (var h in hints)
		{
			GameObject go = StoryUI(h.Key.ToString(), canvas.transform);
			((RectTransform)go.transform).sizeDelta = new Vector2(400f, 60f);
			go.AddComponent<TutorialGUI>().buttons = h.Value;
			StoryUI("Text", go.transform).AddComponent<TextLanguageSupport>().Label = h.Key;
			start.eventsToPlay.Add(new EventStep { typeOfEvent = EventStep.EventActionType.SEND_MESSAGE, objectToManipulate = go, magicWord = "Activate" });
		}
	}

	/// <summary>The mother (lip-synced head) speaks her clips while the player stays in the zone beside her.</summary>
	static void StoryZone(Player player, Vector3 position, params string[] clips)
	{
		GameObject mother = New("Mother", null, position + new Vector3(2f, 0f, 0f));
		mother.AddComponent<Animator>();
		mother.AddComponent<KarenHeadLipsyncHack>();
		New("Head", mother.transform, new Vector3(0f, 1.6f, 0f)).AddComponent<LipSync>();
		foreach (string lang in new[] { "ENG", "NOR" })
			foreach (string clip in clips)
				Resources.Register("LipSync/" + lang + "/" + clip, () => new LipSyncData { name = clip, length = Resources.Load<AudioClip>("Dialogue/" + lang + "/" + clip).length });

		GameObject go = New("DialogueZone", null, position + new Vector3(0f, 1f, 0f));
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(6f, 3f, 6f);
		PlayDialogueOnStay zone = go.AddComponent<PlayDialogueOnStay>();
		zone.TriggerActor = player.transform;
		zone.Dialoguetarget = mother.transform;
		zone.silenceDelay = 1f;
		zone.audioList = clips.Select(c => Resources.Load<AudioClip>("Dialogue/ENG/" + c)).ToArray();
	}

	/// <summary>Faces away from the path; a player who walks round in front of it is seen and the failure cutscene plays.</summary>
	static void StoryWatcher(Player player, Vector3 position)
	{
		GameObject go = New("SneakWatcher", null, position);
		go.transform.rotation = Quaternion.LookRotation(Vector3.right);
		SneakTutorial sneak = go.AddComponent<SneakTutorial>();
		sneak.Player = player;
		sneak.failure = New("SneakFailure").AddComponent<CinemaDirector.Cutscene>();
		sneak.failure.Duration = 2f;
	}
}
