using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>The creatures of the levels, with their points and spots (shared/JOBS.md 17-22), far up the path
	/// (z 80) out of reach of the spawn: 3 troll, 4 wolf, 6 boar and fairy, 7 huldra, 8 draug, nokken and the shadow
	/// people, 9 goblin.</summary>
	static void Creatures(int group, Player player)
	{
		if (group < 3 || group == 5) return;
		New("AstarPath").AddComponent<AstarPath>();
		player.GetComponent<Torch>().startWithTorch = group == 4;
		switch (group)
		{
			case 3: Troll(new Vector3(0f, 0f, 80f)); break;
			case 4: Wolf(new Vector3(0f, 0f, 80f)); break;
			case 6: Boar(new Vector3(-30f, 0f, 80f)); Fairy(new Vector3(30f, 1.5f, 80f)); break;
			case 7: Huldra(new Vector3(0f, 0f, 80f)); break;
			case 8:
				Draug(new Vector3(-30f, 0f, 80f));
				Nokken(new Vector3(30f, 0f, 80f));
				New("ShadowPeople").AddComponent<ShadowPeopleController>().Tracker = player.transform;
				break;
			case 9: Goblin(new Vector3(0f, 0f, 80f)); break;
		}
	}

	/// <summary>A character's body as the creature prefabs hold it: capsule, animator, seeker, gamepad and biped
	/// movement, facing down the path.</summary>
	public static T Creature<T>(string name, Vector3 position, float radius = 0.4f, float height = 1.8f) where T : Character
	{
		GameObject go = New(name, null, position);
		go.layer = 9; // Enemy
		go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.radius = radius;
		capsule.height = height;
		capsule.center = new Vector3(0f, height * 0.5f, 0f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<Animator>();
		go.AddComponent<Seeker>();
		go.AddComponent<VirtualGamepad>();
		go.AddComponent<MovementBiped>().capsule = capsule;
		return go.AddComponent<T>();
	}

	/// <summary>Points around a centre (on the ground).</summary>
	static List<Transform> Points(string name, Vector3 centre, params Vector3[] offsets)
	{
		var points = new List<Transform>();
		foreach (Vector3 o in offsets) points.Add(New(name + points.Count, null, centre + o).transform);
		return points;
	}

	public static LookAtIK Head(Character c, float height)
	{
		LookAtIK ik = c.gameObject.AddComponent<LookAtIK>();
		ik.solver.head.transform = New("Head", c.transform, Vector3.up * height).transform;
		ik.solver.target = New("LookAtTarget", c.transform, new Vector3(0f, height, 2f)).transform;
		return ik;
	}

	static void Troll(Vector3 home)
	{
		CH_TrollAI troll = Creature<CH_TrollAI>("Troll", home, 0.8f, 3.5f);
		troll.body = troll.GetComponent<Rigidbody>();
		troll.wanderRange = 6f;
		// The head bone looks along up minus right.
		troll.headTransform = New("TrollHead", troll.transform, new Vector3(0f, 3f, 0.5f)).transform;
		troll.headTransform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		troll.homeObject = New("TrollHome", null, home);
	}

	static void Wolf(Vector3 home)
	{
		Wolf wolf = Creature<Wolf>("Wolf", home, 0.4f, 1f);
		wolf.wolfRenderer = Solid(wolf.gameObject);
		wolf.particles = new List<ParticleSystem> { New("Flames", wolf.transform).AddComponent<ParticleSystem>() };
		wolf.lookIK = Head(wolf, 0.8f);
		wolf.waitingSpots = Points("WolfWait", home, new Vector3(-12f, 0f, -10f), new Vector3(12f, 0f, -10f));
		wolf.hidingSpots = Points("WolfDen", home, new Vector3(-40f, 0f, 30f), new Vector3(40f, 0f, 30f));
	}

	static void Boar(Vector3 home)
	{
		Boar boar = Creature<Boar>("Boar", home, 0.5f, 1f);
		boar.lookAtTarget = New("BoarLookAt", null, home).transform;
		boar.LookAtIk = Head(boar, 0.7f);
		boar.homePoints = Points("BoarHome", home, Vector3.forward * 4f);
		boar.guardPoints = Points("BoarGuard", home, new Vector3(-6f, 0f, -6f), new Vector3(6f, 0f, -6f));
	}

	static void Huldra(Vector3 home)
	{
		Huldra huldra = Creature<Huldra>("Huldra", home);
		huldra.hidingSpots = Points("HuldraSpot", home, new Vector3(-45f, 0f, 30f), new Vector3(45f, 0f, 30f), new Vector3(0f, 0f, 60f)).ToArray();
		// The lantern at the spawn keeps the player safe there.
		huldra.pointLights = new[] { New("Lantern", null, new Vector3(0f, 2f, 0f)).AddComponent<Light>().transform };
	}

	static void Draug(Vector3 home)
	{
		Resources.Register("Objects/KarenClean", () => KillActor("KarenClean"));
		Resources.Register("Objects/DraugClean", () => KillActor("DraugClean"));
		Draug draug = Creature<Draug>("Draug", home);
		draug.Renderer = Solid(draug.gameObject);
		New("Mist", draug.transform).AddComponent<ParticleSystem>();
		DraugController vision = New("DraugVision").AddComponent<DraugController>();
		vision.SwapMaterial = new Material(Shader.Find("Standard"));
		vision.SkyboxMaterial = new Material(Shader.Find("Skybox/Procedural"));
		// The vision's camera stands in as the main one while the other is off.
		vision.SwapCamera = New("DraugCamera");
		vision.SwapCamera.tag = "MainCamera";
		vision.SwapCamera.AddComponent<Camera>();
		vision.SwapCamera.SetActive(false);
	}

	/// <summary>The kill scene's copies of the player and the draug, posed by their animators.</summary>
	static GameObject KillActor(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<Animator>();
		return go;
	}

	static void Nokken(Vector3 home)
	{
		GameObject water = New("WaterZone", null, home);
		water.layer = LayersAndTags.Water_Layer;
		water.AddComponent<BoxCollider>().size = new Vector3(30f, 4f, 30f);
		Nokken nokken = Creature<Nokken>("Nokken", home);
		// Its first child is the body that rises out of the water.
		New("NokkenBody", nokken.transform, Vector3.down * 1.3f);
		nokken.waterzone = water.AddComponent<MultiTrigger>();
		nokken.SearchLayer = LayersAndTags.Player_Mask | LayersAndTags.AllSeeableLayers_Mask;
	}

	static void Fairy(Vector3 home)
	{
		Fairy fairy = New("Fairy", null, home).AddComponent<Fairy>();
		fairy.GuidingObjects = new List<GameObject>();
		foreach (Transform p in Points("FairyPoint", home, new Vector3(6f, 0f, -10f), new Vector3(-6f, 0f, 15f), new Vector3(0f, 0f, 40f)))
			fairy.GuidingObjects.Add(p.gameObject);
	}

	static void Goblin(Vector3 home)
	{
		Creature<Goblin>("Goblin", home, 0.3f, 1f);
		// Hiding places behind rocks, out of view of the path.
		foreach (Transform p in Points("GoblinHidingPlace", home, new Vector3(-25f, 0f, 60f), new Vector3(25f, 0f, 60f)))
		{
			p.gameObject.tag = LayersAndTags.GoblinHidingPlace_Tag;
			New("Rock", null, p.position + new Vector3(0f, 0.5f, -2f)).AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
		}
	}
}
