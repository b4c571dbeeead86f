/*
 * Builds each level's scripted content at run time: ScriptedEvents picks the builders by level
 * group, and each builder creates named objects, adds the game's components and fills their
 * fields. Most set pieces are EventPlay spots made by Spot, guarded by requirements from Zone,
 * Interact and Variable, and carrying ordered EventStep lists whose later steps can wait with
 * timedWaitBeforeStep. Spots reach components by SEND_MESSAGE and chain to one another through
 * global variables, as yard_gate and outhouse_help link the yard's gate, arrival and outhouse
 * door. Doors come from Door and are swung open by OpenDoor events that the code lock and letter
 * puzzle hold. Scene lookups with FindObjectOfType run while building, so the camera and scene
 * handler must already exist.
 */
using System.Collections.Generic;
using CinemaDirector;
using UnityEngine;
using UnityEngine.UI;
using static EventStep.EventActionType;
using static EventTriggerRequirement.RequirementType;

public static partial class GameScenes
{
	/// <summary>Scripted events, puzzles, set pieces, sky and lights of the levels (shared/JOBS.md 26-29).</summary>
	static void ScriptedEvents(int group, Player player)
	{
		// Every builder receives the player's GameObject, and the requirements and steps it builds
		// name that object as their actor.
		GameObject p = player.gameObject;
		// Groups with no case, such as 3, 4, 6, 7 and 8, get no scripted content.
		switch (group)
		{
			case 0: Events.Yard(p); break;
			case 1: Events.Hillside(p); break;
			// Group 2 runs two builders, Puzzles first and then Boat, into the same level.
			case 2: Events.Puzzles(p); Events.Boat(p); break;
			case 5: Events.Revival(p); break;
			case 9: Events.Credits(p); break;
		}
	}

	/// <summary>The builders of these levels' event content.</summary>
	static class Events
	{
		/// <summary>Level 0: the sky, the yard gate, the arrival event, the outhouse, a creaking floor and the level's end in the cave.</summary>
		internal static void Yard(GameObject player)
		{
			// The sky is built before any spot; the dawn trigger further down fades on from the
			// progress Sky sets.
			Sky();
			// A 20 wide trigger band across the path at z 6; the arrival spot below waits on the
			// yard_gate variable given to this component.
			GateFlipVariable gate = New("YardGate", null, new Vector3(0f, 1.5f, 6f)).AddComponent<GateFlipVariable>();
			gate.gameObject.AddComponent<BoxCollider>().size = new Vector3(20f, 3f, 1f);
			gate.GetComponent<BoxCollider>().isTrigger = true;
			gate.variableName = "yard_gate";

			// The outhouse is the parent of the first child, the door and the door reference, so
			// they are placed relative to it.
			GameObject outhouse = New("Outhouse", null, new Vector3(0f, 0f, 17f));
			GameObject espen = New("Espen", outhouse.transform);
			espen.AddComponent<Animator>();
			GameObject child = New("GhostChild", null, new Vector3(3f, 0f, 17f));
			child.AddComponent<Animator>();
			// The second child starts inactive, and here only the helper holds a reference to it.
			child.SetActive(false);
			GameObject door = Door("OuthouseDoor", outhouse.transform, new Vector3(0.6f, 1f, -0.8f), 1f);
			// The helper is given every object and cutscene of the outhouse scene; the arrival and
			// door spots reach it only by SEND_MESSAGE with HelpOuthouse and ToiletOpened.
			OuthouseHelper helper = New("OuthouseHelper").AddComponent<OuthouseHelper>();
			helper.FirstChild = espen;
			helper.Child = child;
			helper.Mother = player;
			helper.Outhouse = outhouse;
			helper.Door = door;
			helper.DoorRef = New("DoorRef", outhouse.transform, new Vector3(0f, 1f, -0.8f));
			// Each cutscene blends one animator float from 0 to 1: Sit over 2 s and Escape over 3
			// s on the first child, Scare over 2 s on the hidden one.
			helper.toiletStartScene = CutsceneOf("ToiletStart", espen, "Sit", 2f);
			helper.toiletEscapeScene = CutsceneOf("ToiletEscape", espen, "Escape", 3f);
			helper.ScareScene = CutsceneOf("Scare", child, "Scare", 2f);

			GameObject lantern = New("Lantern", null, new Vector3(2f, 1.5f, 12f));
			// The bell does not play on awake; the arrival's AUDIO_PLAY step plays it.
			AudioSource bell = New("Bell", null, new Vector3(-2f, 2f, 12f)).AddComponent<AudioSource>();
			bell.playOnAwake = false;
			// Needs both the player in the 20 by 3 by 2 box and yard_gate equal to 1, so it waits
			// for the gate's variable even when the player is already standing there.
			EventPlay arrival = Spot("Arrival", new Vector3(0f, 1.5f, 12f), new Vector3(20f, 3f, 2f), Zone(player), Variable("yard_gate", EventTriggerRequirement.GVEvaluate.EQUALS, 1));
			// Steps run in list order: dialogue, lantern on, gate band off, then the bell on a
			// clip of 24000 samples at 8000 Hz, which is 3 s. Setting outhouse_help to 1 is what
			// unlocks the door spot. The screen fades to half black over 1 s, then after a 2 s
			// wait back to clear over 1 s.
			arrival.eventsToPlay.AddRange(new[] {
				new EventStep { typeOfEvent = PLAY_DIALOGUE, queueDialogue = "stage001_mother_in_game_012", objectToManipulate = player },
				new EventStep { typeOfEvent = OBJECT_ENABLE, objectToManipulate = lantern, xableOnAwake = true },
				new EventStep { typeOfEvent = OBJECT_DISABLE, objectToManipulate = gate.gameObject },
				new EventStep { typeOfEvent = AUDIO_PLAY, aSource = bell, audioToPlay = AudioClip.Create("Bell", 24000, 1, 8000, false) },
				new EventStep { typeOfEvent = VARIABLE_SET, variableName = "outhouse_help", variableValue = 1 },
				new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = helper.gameObject, magicWord = "HelpOuthouse" },
				new EventStep { typeOfEvent = ANIMATOR_TRIGGER, objectToManipulate = outhouse, animatorTrigger = "Knock" },
				new EventStep { typeOfEvent = BLACK_SCREEN, blackness = 0.5f, durationWhereApplicable = 1f },
				new EventStep { typeOfEvent = BLACK_SCREEN, blackness = 0f, durationWhereApplicable = 1f, timedWaitBeforeStep = 2f } });

			// A zero zone gives no collider, so this spot fires by interaction only, and only
			// after the arrival has set outhouse_help to 1.
			EventPlay doorSpot = Spot("OuthouseDoorSpot", new Vector3(0f, 1.2f, 16f), Vector3.zero, Interact(player), Variable("outhouse_help", EventTriggerRequirement.GVEvaluate.EQUALS, 1));
			doorSpot.interactionDescription = InteractionDescription.DescriptionTypes.OPEN_DOOR;
			// DoorID 1 marks this door; OpenDoor gives the cellar 2 and the stable gate 3.
			doorSpot.gameObject.AddComponent<DoorID>().ID = 1;
			// Same order as OpenDoor: free the body, push it away from the spot with strength 1,
			// and after 1 s make it kinematic again so it holds where it swung to. The helper
			// hears ToiletOpened before the door moves.
			doorSpot.eventsToPlay.AddRange(new[] {
				new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = helper.gameObject, magicWord = "ToiletOpened" },
				new EventStep { typeOfEvent = SET_KINEMATIC, rigidbody = door.GetComponent<Rigidbody>(), xableOnAwake = true },
				new EventStep { typeOfEvent = APPLY_FORCE, rigidbody = door.GetComponent<Rigidbody>(), objectToManipulate = doorSpot.gameObject, forceStrength = 1f },
				new EventStep { typeOfEvent = SET_KINEMATIC, rigidbody = door.GetComponent<Rigidbody>(), setKinematic = true, timedWaitBeforeStep = 1f } });

			// No requirement beyond the zone, so every entry by the player can fire it.
			EventPlay creak = Spot("CreakingFloor", new Vector3(0f, 1.5f, 25f), new Vector3(20f, 3f, 3f), Zone(player));
			// Repeatable with a 2 s triggerCooldown, and each firing adds 1 to floor_creaks, so
			// three firings leave it at 3.
			creak.repeatable = true;
			creak.triggerCooldown = 2f;
			// The creak plays from an AudioSource added to the spot itself, on a clip of 4000
			// samples at 8000 Hz, half a second.
			creak.eventsToPlay.AddRange(new[] {
				new EventStep { typeOfEvent = VARIABLE_ADD, variableName = "floor_creaks", variableValue = 1 },
				new EventStep { typeOfEvent = AUDIO_PLAY, aSource = creak.gameObject.AddComponent<AudioSource>(), audioToPlay = AudioClip.Create("Creak", 4000, 1, 8000, false) } });

			// Crossing this band fades sky progress toward 0.5 over 8 s, up from the 0.2 that Sky
			// sets.
			SkyprogressTrigger dawn = New("Dawn", null, new Vector3(0f, 1.5f, 30f)).AddComponent<SkyprogressTrigger>();
			dawn.gameObject.AddComponent<BoxCollider>().size = new Vector3(20f, 3f, 2f);
			dawn.GetComponent<BoxCollider>().isTrigger = true;
			dawn.fadeTo = 0.5f;
			dawn.fadeTime = 8f;

			// The scene handler is looked up now, while the level is built, so one must already be
			// in the scene or this line throws on the null result.
			Spot("LevelEnd", new Vector3(0f, 1.5f, 52f), new Vector3(20f, 3f, 2f), Zone(player)).eventsToPlay
				.Add(new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = Object.FindObjectOfType<SceneHandler>().gameObject, magicWord = "LoadNextLevel" });
		}

		/// <summary>The skydome: five domes, sun and moon with their lights, and the ambient fog, at night (progress 0.2).</summary>
		static void Sky()
		{
			// Registers a builder for the sky render material under this resource path, made from
			// the built-in unlit texture shader.
			Resources.Register("SkyRenderTexture/SkyRTMaterial", () => new Material(Shader.Find("Unlit/Texture")));
			GameObject root = New("Skydome");
			// Five dome children under one root; the Skydome component goes on that root.
			for (int i = 0; i < 5; i++) Solid(New("Dome" + i, root.transform));
			Skydome sky = root.AddComponent<Skydome>();
			// With zero-tangent keys the moon's intensity curve, 0.4 at 0 and 0 at 0.4, gives
			// exactly 0.2 at this progress, while the sun's curve is still close to 0.
			sky.skyProgress = 0.2f;
			sky.ambientFog = New("AmbientFog").AddComponent<FogVolume>();
			// Fog colour runs from dark blue at alpha 0.9 to grey at alpha 0.2 across the progress
			// range, because Ramp takes its alphas from the colours.
			sky.fogCycle = Ramp(new Color(0.1f, 0.1f, 0.2f, 0.9f), new Color(0.8f, 0.8f, 0.8f, 0.2f));
			foreach (string body in new[] { "Moon", "Sun" })
			{
				bool sun = body == "Sun";
				// Each body is a child of the root and is told to face it.
				GameObject go = New(body, root.transform);
				// Sun and moon travel opposite three-point arcs: the sun from below to ahead to
				// above, the moon from above to behind to below.
				sky.celestialBodies.Add(new CelestialBody { gameObject = go, faceObject = root, hugHorizon = 0.5f, distanceFromCamera = 20f,
					positions = sun ? new List<Vector3> { Vector3.down, Vector3.forward, Vector3.up } : new List<Vector3> { Vector3.up, -Vector3.forward, Vector3.down } });
				// Each body carries its own soft-shadowed directional light.
				Light light = go.AddComponent<Light>();
				light.type = LightType.Directional;
				light.shadows = LightShadows.Soft;
				// Both light colours ramp to white; the sun's intensity rises from 0 at progress
				// 0.1 to 1.2 at 0.6 and the moon's falls from 0.4 at 0 to 0 at 0.4, so both lights
				// are lit only between 0.1 and 0.4.
				sky.lights.Add(new SkydomeLight { lightSource = light, lightColor = Ramp(sun ? new Color(1f, 0.5f, 0.3f) : new Color(0.4f, 0.5f, 0.8f), Color.white),
					lightIntensity = sun ? new AnimationCurve(new Keyframe { time = 0.1f }, new Keyframe { time = 0.6f, value = 1.2f })
						: new AnimationCurve(new Keyframe { time = 0f, value = 0.4f }, new Keyframe { time = 0.4f }) });
			}
		}

		/// <summary>Level 1, past the rail: Pesta, who walks off when looked at, and the GDC ending.</summary>
		internal static void Hillside(GameObject player)
		{
			// Placed at x 3 and turned to face back down the z axis, the direction from which the
			// level's spots are reached.
			GameObject pesta = New("Pesta", null, new Vector3(3f, 0f, 36f));
			pesta.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
			pesta.AddComponent<PestaGoAway>();

			// The ending is a 20 by 3 by 2 trigger band at z 46, the same shape as the zone spots.
			GDC2016Ending ending = New("GDCEnding", null, new Vector3(0f, 1.5f, 46f)).AddComponent<GDC2016Ending>();
			ending.gameObject.AddComponent<BoxCollider>().size = new Vector3(20f, 3f, 2f);
			ending.GetComponent<BoxCollider>().isTrigger = true;
			// Looked up at build time, so a CameraControl must already be present.
			ending.cameraObject = Object.FindObjectOfType<CameraControl>();
			// The goal view sits at z 52, six units past the band and three up; the jacket lies
			// further on at z 55.
			ending.goalTransform = New("EndingView", null, new Vector3(0f, 3f, 52f)).transform;
			ending.voiceover = ending.gameObject.AddComponent<AudioSource>();
			// Read from the player's Player component, so the player object must carry one.
			ending.lookAtTarget = player.GetComponent<Player>().lookAtTarget;
			ending.jacket = New("Jacket", null, new Vector3(1f, 0.2f, 55f)).transform;
		}

		/// <summary>Level 2: the code lock, the letter puzzle and the runestone.</summary>
		internal static void Puzzles(GameObject player)
		{
			// The cellar door is 1.2 wide and only the lock's unlockEvent opens it.
			GameObject lockDoor = Door("CellarDoor", null, new Vector3(3f, 1f, 7f), 1.2f);
			CodeLock codeLock = New("CodeLock", null, new Vector3(0f, 1.2f, 6.3f)).AddComponent<CodeLock>();
			// The lock is set to 316 and built with three wheels of 10 slots each.
			codeLock.unlockCode = 316;
			codeLock.wheels = new CodeWheel[3];
			for (int i = 0; i < 3; i++)
			{
				// Wheels stack downward from the lock: local heights 0.2, 0 and -0.2 for wheels 0,
				// 1 and 2.
				GameObject go = New("Wheel" + i, codeLock.transform, new Vector3(0f, 0.2f - i * 0.2f, 0f));
				Solid(go);
				go.AddComponent<ItemGlow>();
				codeLock.wheels[i] = go.AddComponent<CodeWheel>();
				codeLock.wheels[i].SlotCount = 10;
				codeLock.wheels[i].turnSound = go.AddComponent<AudioSource>();
			}
			// The lock view is one unit in front of the lock; the GUI object starts inactive.
			codeLock.camerapos = New("LockView", codeLock.transform, new Vector3(0f, 0.2f, -1f)).transform;
			codeLock.gui = New("LockGui", codeLock.transform).transform;
			codeLock.gui.gameObject.SetActive(false);
			// Camera, movement and gamepad are fetched at build time, so the player needs
			// MovementBiped and VirtualGamepad components.
			codeLock.cam = Object.FindObjectOfType<CameraControl>();
			codeLock.movement = player.GetComponent<MovementBiped>();
			codeLock.pad = player.GetComponent<VirtualGamepad>();
			codeLock.unlockSound = codeLock.gameObject.AddComponent<AudioSource>();
			// The interaction spot only forwards Activate to the lock; opening the door is the
			// separate unlockEvent, which has no requirements.
			codeLock.trigger = Spot("CodeLockSpot", new Vector3(0f, 1.2f, 6f), Vector3.zero, Interact(player));
			codeLock.trigger.interactionDescription = InteractionDescription.DescriptionTypes.USE;
			codeLock.trigger.eventsToPlay.Add(new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = codeLock.gameObject, magicWord = "Activate" });
			codeLock.unlockEvent = OpenDoor("CellarOpened", 2, lockDoor);

			// The stable gate is 4 wide; the letter puzzle's success event opens it.
			GameObject gateDoor = Door("StableGate", null, new Vector3(0f, 1f, 14f), 4f);
			Puzzle puzzle = New("LetterPuzzle", null, new Vector3(0f, 1.2f, 12f)).AddComponent<Puzzle>();
			puzzle.success = OpenDoor("StableOpened", 3, gateDoor);
			puzzle.puzzleButtons = new PuzzleButton[3];
			for (int i = 0; i < 3; i++)
			{
				// Button letters come from the string in index order: t, o and m at local x -1, 0
				// and 1.
				char letter = "tom"[i];
				GameObject go = New("Button_" + letter, puzzle.transform, new Vector3(i - 1f, 0f, 0f));
				Solid(go);
				// Spot always creates at the root, so the spot is made at the button's world
				// position and then parented to the button with that position kept.
				EventPlay spot = Spot("Push_" + letter, go.transform.position, Vector3.zero, Interact(player));
				spot.transform.SetParent(go.transform, true);
				// Interacting sends Push to the button object, whose PuzzleButton is added just
				// below.
				spot.eventsToPlay.Add(new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = go, magicWord = "Push" });
				PuzzleButton button = go.AddComponent<PuzzleButton>();
				button.Letter = letter;
				button.puzzleParent = puzzle;
				puzzle.puzzleButtons[i] = button;
			}

			// A trigger band at z 20 like the zone spots; its four rune particle systems sit one
			// up and one forward, from x -1.5 to 1.5.
			RunestoneActivate stone = New("Runestone", null, new Vector3(0f, 1.5f, 20f)).AddComponent<RunestoneActivate>();
			stone.gameObject.AddComponent<BoxCollider>().size = new Vector3(20f, 3f, 2f);
			stone.GetComponent<BoxCollider>().isTrigger = true;
			ParticleSystem[] runes = new ParticleSystem[4];
			for (int i = 0; i < 4; i++)
			{
				runes[i] = New("Rune" + i, stone.transform, new Vector3(i - 1.5f, 1f, 1f)).AddComponent<ParticleSystem>();
				// Each rune starts stopped.
				runes[i].playOnAwake = false;
			}
			// Fields one to four take runes 0 to 3, left to right.
			stone.one = runes[0]; stone.two = runes[1]; stone.three = runes[2]; stone.four = runes[3];
		}

		/// <summary>Level 2, further on: Odin's boat burns away when the player comes near; the October preview ends the level.</summary>
		internal static void Boat(GameObject player)
		{
			GameObject boat = New("OdinBoat", null, new Vector3(4f, 0f, 34f));
			OdinBoat odin = boat.AddComponent<OdinBoat>();
			odin.boatRender = Solid(boat);
			odin.Dissolve = boat.AddComponent<DissolveEffect>();
			// The boat's own collider is solid, 2 by 1 by 5, not a trigger.
			boat.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 5f);
			// Fire and smoke are child holders with stopped particle systems.
			odin.fireHolder = New("Fire", boat.transform);
			odin.smokeHolder = New("Smoke", boat.transform);
			odin.fireHolder.AddComponent<ParticleSystem>().playOnAwake = false;
			odin.smokeHolder.AddComponent<ParticleSystem>().playOnAwake = false;
			// Reaching the shore band at z 28, six units before the boat, sends Activate to the
			// boat.
			Spot("BoatShore", new Vector3(0f, 1.5f, 28f), new Vector3(20f, 3f, 2f), Zone(player)).eventsToPlay
				.Add(new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = boat, magicWord = "Activate" });
			// A separate object carries the click-triggered dissolve.
			New("DissolveOnClick").AddComponent<TriggerDissolveOnClick>();

			OctoberPreviewEnd end = New("PreviewEnd").AddComponent<OctoberPreviewEnd>();
			// The preview end is given the boat to disable and a 4 by 4 texture named
			// ToBeContinued.
			end.objectsToDisable = new[] { boat };
			end.tbcTexture = new Texture2D(4, 4) { name = "ToBeContinued" };
			// Its zone band at z 46 sends TriggerEvent to it.
			Spot("PreviewEndZone", new Vector3(0f, 1.5f, 46f), new Vector3(20f, 3f, 2f), Zone(player)).eventsToPlay
				.Add(new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = end.gameObject, magicWord = "TriggerEvent" });
		}

		/// <summary>Level 5: the revival by the lake, started by walking up to it, and the GDC end screens further on.</summary>
		internal static void Revival(GameObject player)
		{
			RessurectionAttempt revival = New("Revival", null, new Vector3(0f, 0f, 7f)).AddComponent<RessurectionAttempt>();
			// Disabled until the Lakeside spot enables it by name, so the behaviourName string
			// there must match this component's type name.
			revival.enabled = false;
			revival.actors = new Animator[2];
			for (int i = 0; i < 2; i++)
			{
				// Two actors, actor 0 at local x -0.5 and actor 1 at 0.5; actor 0 also drives the
				// end cutscene.
				Animator actor = New(i == 0 ? "Mother" : "Espen", revival.transform, new Vector3(i - 0.5f, 0f, 0f)).AddComponent<Animator>();
				// Each actor gets a 1.2 s Pump state that chooses among 3 animations, and a 2.5 s
				// Variation state.
				actor.states["Pump"] = new AnimatorState { length = 1.2f, behaviours = { new RandomAnimStateHelper { identifier = "Pump", animationCount = 3 } } };
				actor.states["Variation"] = new AnimatorState { length = 2.5f, behaviours = { new AnimStateHelper { identifier = "Variation" } } };
				revival.actors[i] = actor;
			}
			// Button anchors: the pump button half a unit up, the quit button one unit right and
			// one up.
			revival.RessurectButtonLocation = New("PumpButton", revival.transform, new Vector3(0f, 0.5f, 0f)).transform;
			revival.QuitButtonLocation = New("QuitButton", revival.transform, new Vector3(1f, 1f, 0f)).transform;
			// The end cutscene blends actor 0's Grief float over 4 s.
			revival.RessurectionEndCutscene = CutsceneOf("RevivalEnd", revival.actors[0].gameObject, "Grief", 4f);
			revival.revivalMusic = revival.gameObject.AddComponent<AudioSource>();
			Spot("Lakeside", new Vector3(0f, 1.5f, 4f), new Vector3(20f, 3f, 2f), Zone(player)).eventsToPlay
				.Add(new EventStep { typeOfEvent = BEHAVIOUR_ENABLE, objectToManipulate = revival.gameObject, behaviourName = "RessurectionAttempt" });

			GDCEndGame endGame = New("GDCEndGame").AddComponent<GDCEndGame>();
			// Two 4 by 4 textures named for the end screens; the band at z 44 sends EndGame to
			// this object.
			endGame.TTWTex = new Texture2D(4, 4) { name = "ToTheWoods" };
			endGame.TBCTex = new Texture2D(4, 4) { name = "ToBeContinued" };
			Spot("EndGameZone", new Vector3(0f, 1.5f, 44f), new Vector3(20f, 3f, 2f), Zone(player)).eventsToPlay
				.Add(new EventStep { typeOfEvent = SEND_MESSAGE, objectToManipulate = endGame.gameObject, magicWord = "EndGame" });
		}

		/// <summary>Level 9, the game's end: past the last checkpoint the screen goes black and the credits roll with their music.</summary>
		internal static void Credits(GameObject player)
		{
			GameObject credits = New("Credits");
			// The credits start inactive and only the last step of the zone below switches them
			// on.
			credits.SetActive(false);
			MusicAutoScroll scroll = credits.AddComponent<MusicAutoScroll>();
			ScrollRect rect = credits.GetComponent<ScrollRect>();
			// The content is a story UI child cast to RectTransform for the scroll rect, and the
			// credits text goes under it.
			rect.content = (RectTransform)StoryUI("Content", credits.transform).transform;
			StoryUI("Text", rect.content).AddComponent<Text>().text = "[Credits text placeholder]";
			scroll.backgroundMusic = SoundSource(New("CreditsMusic", credits.transform), SoundClip("credits_music", 90f), false, 0f);
			// The screen goes fully black over 1 s, and the credits are switched on after a 1 s
			// wait, once that fade is done.
			Spot("CreditsZone", new Vector3(0f, 1.5f, 46f), new Vector3(20f, 3f, 2f), Zone(player)).eventsToPlay.AddRange(new[] {
				new EventStep { typeOfEvent = BLACK_SCREEN, blackness = 1f, durationWhereApplicable = 1f },
				new EventStep { typeOfEvent = OBJECT_ENABLE, objectToManipulate = credits, timedWaitBeforeStep = 1f } });
		}

		/// <summary>A door as the scenes hold it: a solid panel on a body that stays kinematic until its event frees it.</summary>
		static GameObject Door(string name, Transform parent, Vector3 position, float width)
		{
			// Gravity is off, so a freed door moves only under the force its event applies.
			GameObject door = New(name, parent, position);
			door.AddComponent<Rigidbody>().useGravity = false;
			// A panel of the given width, 2 high and 0.1 thick.
			door.AddComponent<BoxCollider>().size = new Vector3(width, 2f, 0.1f);
			return door;
		}

		/// <summary>An event spot; with a zone size it gets a box collider that EventPlay makes its trigger zone.</summary>
		static EventPlay Spot(string name, Vector3 position, Vector3 zone, params EventTriggerRequirement[] requirements)
		{
			GameObject go = New(name, null, position);
			// A zero size means no collider; interaction spots and code-fired events are built
			// that way.
			if (zone != Vector3.zero) go.AddComponent<BoxCollider>().size = zone;
			EventPlay e = go.AddComponent<EventPlay>();
			// Passing no requirements leaves the list empty, as OpenDoor does.
			e.requirements.AddRange(requirements);
			return e;
		}

		/// <summary>
		/// Each of these requirements names only the one actor passed in.
		/// </summary>
		static EventTriggerRequirement Zone(GameObject actor) { return new EventTriggerRequirement { requirementType = ACTOR_IN_TRIGGER_ZONE, Actors = { actor } }; }
		static EventTriggerRequirement Interact(GameObject actor) { return new EventTriggerRequirement { requirementType = ACTOR_INTERACT, Actors = { actor } }; }
		static EventTriggerRequirement Variable(string name, EventTriggerRequirement.GVEvaluate how, int value)
		{
			// Compares the named global variable with value by the chosen method; this file only
			// uses EQUALS with 1.
			return new EventTriggerRequirement { requirementType = GLOBAL_VARIABLE, variableName = name, evaluationMethod = how, variableValue = value };
		}

		/// <summary>An event fired by the game's code (no requirements) that frees a door, records it opened and swings it
		/// aside from its hinge side (here, with no hinge joint, a push away from the spot), where it comes to rest.</summary>
		static EventPlay OpenDoor(string name, int doorId, GameObject door)
		{
			// The spot sits one unit toward the door's local left: the cellar door at (3, 1, 7),
			// unrotated, gets its spot at (2, 1, 7).
			EventPlay e = Spot(name, door.transform.position - door.transform.right, Vector3.zero);
			Rigidbody body = door.GetComponent<Rigidbody>();
			// The door ID goes on the event's own object: 2 for the cellar and 3 for the stable.
			e.gameObject.AddComponent<DoorID>().ID = doorId;
			// Steps: make the body non-kinematic, play the creak sound event on the door, push
			// with strength 2.5 from the spot, and after 1.2 s make it kinematic again so the door
			// holds its new place.
			e.eventsToPlay.Add(new EventStep { typeOfEvent = SET_KINEMATIC, rigidbody = body, xableOnAwake = true });
			e.eventsToPlay.Add(new EventStep { typeOfEvent = AUDIO_PLAY_FABRIC, audioEventName = "DoorCreakOpen", objectToManipulate = door });
			e.eventsToPlay.Add(new EventStep { typeOfEvent = APPLY_FORCE, rigidbody = body, objectToManipulate = e.gameObject, forceStrength = 2.5f });
			e.eventsToPlay.Add(new EventStep { typeOfEvent = SET_KINEMATIC, rigidbody = body, setKinematic = true, timedWaitBeforeStep = 1.2f });
			return e;
		}

		/// <summary>A cutscene whose one action blends the actor's animator float from 0 to 1 over the whole cutscene.</summary>
		static Cutscene CutsceneOf(string name, GameObject actor, string floatName, float duration)
		{
			// The cutscene and its single float curve share one duration, so the float reaches 1
			// just as the cutscene ends.
			Cutscene scene = New(name).AddComponent<Cutscene>();
			scene.Duration = duration;
			// The curve's child object is named after the float it drives.
			CinemaFloatCurve curve = New(floatName, scene.transform).AddComponent<CinemaFloatCurve>();
			curve.Actor = actor;
			curve.FloatName = floatName;
			curve.duration = duration;
			return scene;
		}

		/// <summary>
		/// A two-key gradient, from at time 0 and to at time 1, each key taking its own colour's
		/// alpha; colours built without an alpha carry 1.
		/// </summary>
		static Gradient Ramp(Color from, Color to)
		{
			return new Gradient { colorKeys = new[] { new GradientColorKey { color = from }, new GradientColorKey { color = to, time = 1f } },
				alphaKeys = new[] { new GradientAlphaKey { alpha = from.a }, new GradientAlphaKey { alpha = to.a, time = 1f } } };
		}
	}
}
