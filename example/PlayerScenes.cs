/*
 * Builds the player's part of a level in code, on top of a player object that already carries its
 * IK, Torch, Animator and other parts, with a CameraControl already in the scene. PlayerJobs first
 * adds components to the player, then makes the objects every level shares, then those of group 0
 * or group 1, wiring each new component to the objects it drives. Interaction spots message their
 * own object, so the component that receives the message is added right after the spot is made.
 * TorchWaveState then runs on its own each frame, timing the animator's TorchWave flag.
 */
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>The player's prefab that Player.Die loads: the flashlight thrown at death (its art a blank placeholder).</summary>
	static void RegisterPlayerAssets()
	{
		// The object is made inside the callback given to Resources.Register, so each call of the
		// callback builds a separate flashlight with a new material.
		Resources.Register("DeathFlashlight", () =>
		{
			GameObject go = New("DeathFlashlight");
			// The collider is 0.3 deep along z, so its front face is at z 0.15, which is where the
			// Beam child is placed.
			go.AddComponent<BoxCollider>().size = new Vector3(0.08f, 0.08f, 0.3f);
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			Light beam = New("Beam", go.transform, new Vector3(0f, 0f, 0.15f)).AddComponent<Light>();
			beam.type = LightType.Spot;
			go.AddComponent<FN_DeathFlashlightControl>();
			return go;
		});
	}

	/// <summary>What a level holds for the player's jobs (shared/JOBS.md 13-16). Every level: the player's
	/// fear, foliage, grass, touch and look-limit parts, the torch's art, the terrain and the
	/// reading overlay. Group 0: a collectible page, a chandelier, a flame wall, water, a bush, a map and a dark
	/// cave mouth along the path. Group 1: the torch lit, and a rail that walks the player from the start.</summary>
	static void PlayerJobs(int group, Player player)
	{
		GameObject go = player.gameObject;
		// FindObjectOfType gives null when no CameraControl is in the scene, and
		// BuildPickUpManager then throws at camera.gameObject.
		CameraControl camera = Object.FindObjectOfType<CameraControl>();
		LookAtIK lookAt = go.GetComponent<LookAtIK>();
		go.AddComponent<CH_FearManager_Player>();
		go.AddComponent<CH_FoliageInteraction>();
		go.AddComponent<GrassBend>();
		go.AddComponent<TouchEnvironment>().bodyIK = go.GetComponent<FullBodyBipedIK>();
		// The LookAtIK read above must exist and have solver.target set, or the lines below throw
		// when they reach its solver and target.
		LimitBackwardsIK limit = go.AddComponent<LimitBackwardsIK>();
		limit.solvers.Add(lookAt);
		limit.lookAtTarget = lookAt.solver.target.gameObject;
		New("LeadLight", go.transform, new Vector3(0f, 1f, 0.5f)).AddComponent<Light>().gameObject.AddComponent<FN_OffsetByParentVelocity>().offsetAmount = 0.3f;
		Torch torch = go.GetComponent<Torch>();
		torch.torchObject = New("TorchObject", go.transform, new Vector3(0.25f, 1.3f, 0.3f));
		torch.torchObject.AddComponent<Light>().color = new Color(1f, 0.6f, 0.3f);
		torch.torchObject.AddComponent<FN_LivingLight>();
		torch.torchParticleSystems = new[] { New("Embers", torch.torchObject.transform).AddComponent<ParticleSystem>() };
		go.AddComponent<TorchWaveState>().animator = go.GetComponent<Animator>();
		// Placed at -200 with a size of 400 on x and z, the terrain spans -200 to 200 around the
		// origin. A detail resolution of 256 makes each detail cell 400 / 256 ≈ 1.56 units.
		Terrain terrain = New("Terrain", null, new Vector3(-200f, -0.5f, -200f)).AddComponent<Terrain>();
		terrain.terrainData = new TerrainData { size = new Vector3(400f, 100f, 400f), detailWidth = 256, detailHeight = 256 };
		BuildPickUpManager(camera);

		if (group == 0)
		{
			GameObject chandelier = Chandelier(new Vector3(-2f, 3f, 6f));
			GameObject wall = New("FlameWall", null, new Vector3(0f, 0f, 26f));
			GameObject fire = New("BlackFire", wall.transform);
			fire.AddComponent<ParticleSystem>();
			fire.AddComponent<BoxCollider>().size = new Vector3(8f, 3f, 0.5f);
			wall.AddComponent<FlameWall>();

			// No requirement is added to this EventPlay; it goes into the page's
			// TriggerEventsAfterPickup list below. Its steps send LightOff to the chandelier and
			// Deactivate to the flame wall, and shake the camera with strength 1 and range 15.
			EventPlay pageRead = New("PageRead").AddComponent<EventPlay>();
			pageRead.eventsToPlay.Add(new EventStep { typeOfEvent = EventStep.EventActionType.SEND_MESSAGE, objectToManipulate = chandelier, magicWord = "LightOff" });
			pageRead.eventsToPlay.Add(new EventStep { typeOfEvent = EventStep.EventActionType.SEND_MESSAGE, objectToManipulate = wall, magicWord = "Deactivate" });
			pageRead.eventsToPlay.Add(new EventStep { typeOfEvent = EventStep.EventActionType.CAMERA_SHAKE, objectToManipulate = chandelier, cameraShakeAmount = 1f, range = 15f });
			PickUp page = Interactable("Page", new Vector3(0.6f, 1f, 4f), player, "PickUpThis").AddComponent<PickUp>();
			page.CollectObject = New("PageMesh", page.transform);
			page.CollectObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			page.CollectObject.AddComponent<ItemGlow>();
			// The view point is 0.5 up and 0.5 behind the page. Adding the look direction (0,
			// -0.5, 0.5) to that offset gives (0, 0, 0), so with the page unrotated it looks down
			// at 45 degrees onto the page's origin.
			page.LookTransform = New("PageView", page.transform, new Vector3(0f, 0.5f, -0.5f)).transform;
			page.LookTransform.rotation = Quaternion.LookRotation(new Vector3(0f, -0.5f, 0.5f));
			page.TriggerEventsAfterPickup.Add(pageRead);

			GameObject water = New("Water", null, new Vector3(0f, 0f, 10f));
			water.layer = LayersAndTags.Water_Layer;
			// The trigger is 1 high and centred on the water, so its top is at 0.5. The 0.1-thick
			// surface at 0.45 reaches the same 0.5.
			Box(water, new Vector3(8f, 1f, 4f));
			water.AddComponent<LimitMovement>().targets.Add(go);
			GameObject surface = New("WaterSurface", water.transform, new Vector3(0f, 0.45f, 0f));
			surface.layer = LayersAndTags.Water_Layer;
			surface.AddComponent<BoxCollider>().size = new Vector3(8f, 0.1f, 4f);
			// The player wades through it: the surface is solid here only so that the casts (which skip triggers) find it.
			Physics.IgnoreCollision(go.GetComponent<CapsuleCollider>(), surface.GetComponent<BoxCollider>());
			// The bush trigger is 2 high and centred at y 0.5, so it spans -0.5 to 1.5.
			GameObject bush = New("Bush", null, new Vector3(0f, 0.5f, 16f));
			bush.layer = LayersAndTags.DenseFoliage_Layer;
			Box(bush, new Vector3(4f, 2f, 3f));

			ItemPanView map = Interactable("Map", new Vector3(2f, 1f, 22f), player, "Activate").AddComponent<ItemPanView>();
			// GetComponent finds the one EventPlay that Interactable added. ItemPanView, added
			// just before, receives its Activate message.
			map.trigger = map.GetComponent<EventPlay>();
			map.N = New("N", map.transform, new Vector3(0f, 0.6f, 0.3f)).transform;
			map.S = New("S", map.transform, new Vector3(0f, 0.6f, -0.3f)).transform;
			map.W = New("W", map.transform, new Vector3(-0.4f, 0.6f, 0f)).transform;
			map.E = New("E", map.transform, new Vector3(0.4f, 0.6f, 0f)).transform;
			map.Overview = New("Overview", map.transform, new Vector3(0f, 1.2f, 0f)).transform;
			// Looking straight down with world forward as its up, the overview shows the map's +z
			// side at the top of the view.
			map.Overview.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
			map.gui = New("MapGui", map.transform).transform;
			map.gui.gameObject.SetActive(false);
			map.cam = camera;
			map.movement = go.GetComponent<MovementBiped>();
			map.pad = go.GetComponent<VirtualGamepad>();

			GameObject cave = New("CaveMouth", null, new Vector3(0f, 1f, 48f));
			cave.AddComponent<BoxCollider>().size = new Vector3(6f, 2f, 1f);
			cave.AddComponent<DarkenScreenByProximity>().player = go;
			cave.AddComponent<EventPlay>().eventsToPlay.Add(new EventStep { typeOfEvent = EventStep.EventActionType.VARIABLE_ADD, variableName = "CaveEntered", variableValue = 1 });
		}
		else if (group == 1)
		{
			go.GetComponent<Flashlight>().StartWithFlashlight = false;
			torch.startWithTorch = true;

			OnRails rails = New("Rail").AddComponent<OnRails>();
			rails.target = go;
			rails.active = true;
			rails.ControllableOnEnd = true;
			rails.ConstantWalk = 0.6f;
			// The points become the rail's children Point0 to Point3 at these local positions. The
			// slanted leg is √(1.5² + 4²) ≈ 4.27 long, which makes about 11.27 in all.
			Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 3f), new Vector3(1.5f, 0f, 7f), new Vector3(1.5f, 0f, 11f) };
			for (int i = 0; i < points.Length; i++) New("Point" + i, rails.transform, points[i]);
			// Child 2 is Point2, at (1.5, 0, 7), only while the points are the rail's first
			// children and in this order.
			RailPointHelper changer = rails.transform.GetChild(2).gameObject.AddComponent<RailPointHelper>();
			changer.ConstantWalk = changer.ControllableWalk = changer.ControllableSprint = 1f;
			// points[2] is used here as a world position, while the rail's points are local to the
			// rail. The zone therefore sits on Point2 only while the rail is at the origin and
			// unrotated.
			OnRailsProximityChanger sprint = New("SprintZone", null, points[2]).AddComponent<OnRailsProximityChanger>();
			sprint.rails = rails;
			sprint.proximityCheckers = new[] { sprint.transform };
			sprint.range = 2f;
			sprint.ConstantWalk = sprint.ConstantSprint = sprint.ControllableWalk = sprint.ControllableSprint = 1f;
			sprint.items = new[] { new OnRailsProximityChanger.ProxItem { Object = New("RailGate", null, new Vector3(1.5f, 0f, 12f)), enable = false } };
			GameObject railCamera = New("RailCamera", null, new Vector3(3f, 2f, 0f));
			railCamera.AddComponent<Animation>();
			railCamera.AddComponent<RailCameraAnimation>();
		}
	}

	static void Box(GameObject go, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
	}

	/// <summary>A spot the player interacts with (E within reach): its event sends the message to it.</summary>
	static GameObject Interactable(string name, Vector3 position, Player player, string message)
	{
		GameObject go = New(name, null, position);
		EventPlay interact = go.AddComponent<EventPlay>();
		// The braces are a collection initializer: they call Add on the Actors list the
		// requirement already holds, so construction throws unless EventTriggerRequirement creates
		// that list itself.
		interact.requirements.Add(new EventTriggerRequirement { requirementType = EventTriggerRequirement.RequirementType.ACTOR_INTERACT, Actors = { player.gameObject } });
		interact.eventsToPlay.Add(new EventStep { typeOfEvent = EventStep.EventActionType.SEND_MESSAGE, objectToManipulate = go, magicWord = message });
		return go;
	}

	/// <summary>A chandelier: its main light first, then candles, each with its flame first.</summary>
	static GameObject Chandelier(Vector3 position)
	{
		GameObject chandelier = New("Chandelier", null, position);
		New("MainLight", chandelier.transform).AddComponent<Light>().gameObject.AddComponent<FN_LivingLight>();
		// All three candles share these two material instances. The candles sit at x = i * 0.3 -
		// 0.3, that is -0.3, 0 and 0.3.
		Material on = new Material(Shader.Find("Standard")) { name = "CandleOn" }, off = new Material(Shader.Find("Standard")) { name = "CandleOff" };
		for (int i = 0; i < 3; i++)
		{
			GameObject candle = New("Candle" + i, chandelier.transform, new Vector3(i * 0.3f - 0.3f, -0.2f, 0f));
			New("Flame", candle.transform).AddComponent<Light>().range = 1f;
			candle.AddComponent<MeshRenderer>().sharedMaterial = on;
			Candle c = candle.AddComponent<Candle>();
			c.OnMaterial = on;
			c.OffMaterial = off;
		}
		chandelier.AddComponent<Chandelier>();
		return chandelier;
	}

	/// <summary>The reading overlay of collectibles; it moves the camera (the player ghost) to the page.</summary>
	static void BuildPickUpManager(CameraControl camera)
	{
		PickUpManager manager = New("PickUpManager").AddComponent<PickUpManager>();
		manager.PlayerGhost = camera.gameObject;
		manager.DisableBehaviours.Add(camera.GetComponent<LookAtTarget>());
		GameObject overlay = manager.OverlayGameObject = New("Overlay", manager.transform);
		overlay.SetActive(false);
		manager.Title = New("Title", overlay.transform).AddComponent<Text>();
		manager.Subtitle = New("Subtitle", overlay.transform).AddComponent<Text>();
		SpriteAnimation prompt = New("BackPrompt", overlay.transform).AddComponent<SpriteAnimation>();
		prompt.source = prompt.gameObject.AddComponent<Image>();
		prompt.sprites = new[] { new Sprite(), new Sprite() };
		prompt.AnimationSpeed = 1f;
		prompt.PlayOnAwake = prompt.Loop = true;
		manager.ClearTextBackground = New("ClearTextBackground", overlay.transform);
		manager.ScrollRect = New("ScrollRect", overlay.transform).AddComponent<ScrollRect>();
		manager.ScrollRect.verticalScrollbar = New("Scrollbar", manager.ScrollRect.transform).AddComponent<Scrollbar>();
		manager.TextHolder = New("TextHolder", manager.ScrollRect.transform);
		manager.OverlayText = New("Text", manager.TextHolder.transform).AddComponent<Text>();
	}
}

/// <summary>
/// The wave state of the player's animator controller (no state machine runs here): once TorchWave is
/// set, the wave clip plays for clipLength seconds and its end clears TorchWave.
/// </summary>
public class TorchWaveState : MonoBehaviour
{
	public Animator animator;
	public float clipLength = 1.2f;
	/// <summary>
	/// A value of -1 means no wave is being timed; otherwise it holds the Time.time of the first
	/// frame that saw TorchWave set.
	/// </summary>
	float started = -1f;

	void Update()
	{
		// For example, with clipLength 1.2: TorchWave first seen at time 5.0 stores 5.0, the first
		// frame at or after 6.2 clears it, and the frame after that resets started to -1. Timing
		// starts when this script first sees the flag, not when the flag was set.
		if (!animator.GetBool("TorchWave")) started = -1f;
		else if (started < 0f) started = Time.time;
		else if (Time.time - started >= clipLength) animator.SetBool("TorchWave", false);
	}
}
