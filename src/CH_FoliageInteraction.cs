/*
 * Plays looping foliage rustle sounds whose volume follows how fast the rigidbody moves and
 * whether it is in dense foliage or over grassy terrain. Trigger callbacks count overlapping
 * dense-foliage colliders, a downward raycast each frame samples the terrain detail map for grass,
 * and Update eases walkingness and both volumes toward their goals. The two audio sources are
 * created by whichever of Start, the properties or the LegsMassiveness setter touches them first.
 */
using UnityEngine;

public class CH_FoliageInteraction : MonoBehaviour
{
	Rigidbody body;

	AudioSource bushAudioSource;
	AudioSource grassAudioSource;

	/// <summary>
	/// Each property calls InitializeAudioSource, which creates both sources at once, so one call
	/// fills both fields.
	/// </summary>
	AudioSource BushAudioSource { get { if(bushAudioSource == null) InitializeAudioSource(); return bushAudioSource; } }
	AudioSource GrassAudioSource { get { if(grassAudioSource == null) InitializeAudioSource(); return grassAudioSource; } }

	public AudioClip bushWalkClip;
	public AudioClip grassWalkClip;

	float legsMassiveness = 1; // big legs
	/// <summary>
	/// Setting this rescales the peak volume and reach at once, e.g. 2 gives volume 1.4 and reach
	/// 100.
	/// </summary>
	public float LegsMassiveness { get { return legsMassiveness; } set { legsMassiveness = value; UpdateLegStats(); } }

	const float normalSoundVolume = 0.7f;
	const float normalSoundReach = 50;

	float maxSoundVolume;
	float maxSoundReach;

	float walkingness;
	float bushVolume;
	float grassVolume;

	int bushCount;
	float grassAmount;

	public bool IsInBush { get { return bushCount > 0; } }

	// Use this for initialization
	void Start ()
	{
		body = GetComponent<Rigidbody>();

		if (bushAudioSource == null)
			InitializeAudioSource();
		if (grassAudioSource == null)
			InitializeAudioSource();

		UpdateLegStats();
	}

	void Update()
	{
		UpdateGrassiness();

		float bushChange = Time.deltaTime * 1f;
		float grassChange = Time.deltaTime * 1f;

		// Full walkingness is reached at 5 units per second, e.g. 2.5 gives 0.5; walkingness and
		// both volumes move at most 1 per second toward their goals, which smooths starts and
		// stops.
		float goalWalkingness = Mathf.Clamp01(body.velocity.magnitude * 0.2f);
		walkingness += Mathf.Clamp(goalWalkingness - walkingness, -grassChange, grassChange);

		float goalBushVolume = (IsInBush ? 1 : 0) * walkingness * maxSoundVolume;
		bushVolume += Mathf.Clamp(goalBushVolume - bushVolume, -bushChange, bushChange);

		// Grass is quieter than bushes: with grassAmount 1, walkingness 1 and massiveness 1 it
		// aims for 0.175, against 0.7 in a bush.
		float goalGrassVolume = grassAmount * walkingness * maxSoundVolume * 0.25f;
		grassVolume += Mathf.Clamp(goalGrassVolume - grassVolume, -bushChange, bushChange);

		BushAudioSource.volume = bushVolume;
		GrassAudioSource.volume = grassVolume;
	}

	void InitializeAudioSource()
	{
		// bushes
		bushAudioSource = gameObject.AddComponent<AudioSource>();
		if (bushWalkClip == null) bushWalkClip = Resources.Load<AudioClip>("foliage_movement_001");
		bushAudioSource.clip = bushWalkClip;
		bushAudioSource.volume = 0;
		bushAudioSource.loop = true;
        // With spatialBlend 0 the sources play as 2D sound; UpdateLegStats later replaces this
        // maxDistance of 45.
        bushAudioSource.spatialBlend = 0;
        bushAudioSource.dopplerLevel = 0;
        bushAudioSource.rolloffMode = AudioRolloffMode.Linear;
        bushAudioSource.maxDistance = 45;   
		bushAudioSource.Play();

		// grass
		grassAudioSource = gameObject.AddComponent<AudioSource>();
		if (grassWalkClip == null) grassWalkClip = Resources.Load<AudioClip>("foliage_movement_002");
		grassAudioSource.clip = grassWalkClip;
		grassAudioSource.volume = 0;
		grassAudioSource.loop = true;
        grassAudioSource.spatialBlend = 0;
        grassAudioSource.dopplerLevel = 0;
        grassAudioSource.rolloffMode = AudioRolloffMode.Linear;
        grassAudioSource.maxDistance = 45;
        grassAudioSource.Play();
	}

	void UpdateLegStats()
	{
		maxSoundVolume = normalSoundVolume * legsMassiveness;
		maxSoundReach = normalSoundReach * legsMassiveness;

		BushAudioSource.maxDistance = maxSoundReach;
		GrassAudioSource.maxDistance = maxSoundReach;
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer)
		{
			// A count rather than a bool keeps IsInBush true when the body leaves one of several
			// overlapping bushes.
			bushCount++;
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer)
		{
			bushCount--;
		}
	}

	void UpdateGrassiness()
	{
		grassAmount = 0;

		RaycastHit info = new RaycastHit();
		// The ray starts 1 unit above the body and reaches 2 units down, so only terrain within 1
		// unit above or below counts; any other hit leaves grassAmount at 0.
		if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out info, 2f, LayersAndTags.Terrain_Mask))
		{
			if (info.collider.tag == LayersAndTags.Terrain_Tag)
			{
				grassAmount = TerrainDetailMap.Instance.GetDetailAmount(transform.position.x, transform.position.z);
			}
		}
	}
}
