/*
 * Turns animation events and movement state into audio played at the foot through UnfabricManager.
 * Footstep and landing event names are built from the character, the ground surface and, for
 * footsteps, the speed style. Footsteps also add camera shake reaching as far as the event's audio
 * source, and can register a sound with the AI hearing system. Update starts the sliding loop when
 * sliding begins and stops it when sliding ends. Surfaces come from a downward sphere cast that
 * reads terrain weights, water depth, a Surface component or a material texture.
 */
using UnityEngine;

public class FootstepSounds : MonoBehaviour
{
    public MovementBiped movement;
    public GameObject footLocation;

    public string characterName = "Player";
    public bool useGroundVariations = false;
    public bool sprintSneakVariations = false;

    public float groundShakeAmount = 0;
    public bool emitAISound = false;
    public float WalkAISoundDistance = 10;
    public float SprintAISoundDistance = 30;

    private TerrainData terrainData;
    private Vector3 terrainPos;
    private float lastEvent = 0f;
    /// <summary>
    /// Last sliding state seen, so the sliding event starts and stops only on changes rather than
    /// every frame.
    /// </summary>
    private bool sliding = false;


    // Use this for initialization
    void Start()
    {
        Terrain terrain = Terrain.activeTerrain;
        if (terrain != null)
        {
            terrainData = terrain.terrainData;
            terrainPos = terrain.transform.position;
        }

        if (footLocation == null)
        {
            // Without a foot object, sounds play from this object.
            footLocation = gameObject;
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (movement.outputInfo.sliding && !sliding)
        {
            UnfabricManager.PlayEvent(characterName + "Sliding", footLocation);
            sliding = true;
        }
        else if (!movement.outputInfo.sliding && sliding)
        {
            UnfabricManager.StopEvent(characterName + "Sliding", footLocation);
            sliding = false;
        }
    }

    public void FootstepAnimationEvent()
    {
        // Events closer than 0.2 s to the last accepted one are dropped, which filters overlapping
        // animation events.
        if (Time.time < lastEvent + 0.2f)
        {
            return;
        }
        lastEvent = Time.time;

        var surfaceName = "Forest";

        if (useGroundVariations)
        {
            surfaceName = WorldSurfaces.TextureNameToSurfaceName(GetGroundTextureName());
        }

        var speedVariation = string.Empty;

        if (sprintSneakVariations)
        {
            if (movement.outputInfo.sprintAmount > 0.2f)
                speedVariation = "Sprint";
            // Checked after sprint, so crouching wins when both exceed 0.2. With neither, no
            // suffix is added, giving names such as PlayerFootstepForest.
            if (movement.outputInfo.crouchAmount > 0.2f)
                speedVariation = "Sneak";
        }

        var eventName = (characterName + "Footstep" + surfaceName + speedVariation);
        UnfabricManager.PlayEvent(eventName, footLocation);

        var charEvent = UnfabricManager.GetEvent(eventName);

        // Falls back to 30 units when no event of that name is found.
        float maxDistance = charEvent != null ? charEvent.AudioSource.maxDistance : 30f;

        CameraShake.AddImpactShake(groundShakeAmount, maxDistance, transform.position);

        if (emitAISound)
        {
            // Lerp clamps its factor to 0..1. With the defaults, a sprintAmount of 0.5 gives 20
            // units, and a crouchAmount of 0.5 then halves that to 10; full crouch gives zero
            // range.
            var distance = Mathf.Lerp(WalkAISoundDistance, SprintAISoundDistance, movement.outputInfo.sprintAmount);
            distance = Mathf.Lerp(distance, 0, movement.outputInfo.crouchAmount);
            var sound = new AISound(footLocation, distance, 0.3f);
            AIHearingSystem.RegisterSound(sound);
        }
    }

    public void LandAnimationEvent(int severity)
    {
        var surfaceName = "Forest";
        if (useGroundVariations)
        {
            surfaceName = WorldSurfaces.TextureNameToSurfaceName(GetGroundTextureName());
        }

        var eventName = characterName + "Land" + severity.ToString() + surfaceName;
        UnfabricManager.PlayEvent(eventName, footLocation);
    }

    private string GetGroundTextureName()
    {
        RaycastHit hit = new RaycastHit();
        string surfaceName = "no_texture";

        // The cast starts at the top of the body, uses 70% of the body radius and reaches 1.5
        // heights down, hitting steppable ground or water.
        if (Physics.SphereCast(movement.TopPos, movement.ScaledRadius * 0.7f, Vector3.down, out hit, movement.ScaledHeight * 1.5f, LayersAndTags.AllSteppable_Mask | LayersAndTags.Water_Mask))
        {
            if (hit.collider.GetType() == typeof(TerrainCollider))
            {
                // Maps world x and z into alphamap cells: for a terrain at 0 sized 100 with a
                // 512-wide map, x = 50 lands in cell 256.
                int texturePosX = (int)((movement.TopPos.x - terrainPos.x) / terrainData.size.x * terrainData.alphamapWidth);
                int texturePosZ = (int)((movement.TopPos.z - terrainPos.z) / terrainData.size.z * terrainData.alphamapHeight);
                float[,,] alphaMap = terrainData.GetAlphamaps(texturePosX, texturePosZ, 1, 1);

                float[] layerWeights = new float[alphaMap.GetUpperBound(2) + 1];
                for (var i = 0; i < layerWeights.Length; i++)
                {
                    layerWeights[i] = alphaMap[0, 0, i];
                }

                float maxOpacity = 0;
                int mostPresentLayer = 0;

                // Picks the heaviest texture layer; ties keep the lower index, and all-zero
                // weights fall back to layer 0.
                for (int j = 0; j < layerWeights.Length; j++)
                {
                    if (layerWeights[j] > maxOpacity)
                    {
                        mostPresentLayer = j;
                        maxOpacity = layerWeights[j];
                    }
                }

                surfaceName = terrainData.splatPrototypes[mostPresentLayer].texture.name;
            }
            else if (hit.collider.gameObject.layer == LayersAndTags.Water_Layer)
            {
                // Distance is measured from the top of the body, so water hit far down near the
                // feet counts as a puddle and water hit higher up counts as deep water.
                if (hit.distance > movement.ScaledHeight * 0.8f)
                    surfaceName = "Puddle";
                else
                    surfaceName = "Water";
            }
            else
            {
                Surface surface = hit.collider.GetComponent<Surface>();

                if (surface != null)
                {
                    surfaceName = surface.surfaceName;
                }
                else
                {
                    // Last resort is the collider's material texture name; otherwise the result
                    // stays no_texture.
                    var renderer = hit.collider.GetComponent<Renderer>();
                    if (renderer != null
                        && renderer.sharedMaterial != null
                        && renderer.sharedMaterial.mainTexture != null)
                        surfaceName = renderer.sharedMaterial.mainTexture.name;
                }
            }
        }
        return surfaceName;
    }
}
