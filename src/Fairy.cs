/*
 * Moves a wisp each frame: while the player's flashlight is off it, it drifts toward the nearest
 * guiding point. Once it has been lit for more than two seconds, it releases any possessed Treant,
 * or otherwise flies straight away from the player. Guiding positions are copied once in Start, so
 * moving those objects later does not change the targets. A missing player counts as never lit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Fairy : MonoBehaviour
{
    public List<GameObject> GuidingObjects;
    private bool possesingTree = false;
    private Player player;
    /// <summary>
    /// Seconds of continuous light needed before the wisp reacts; the comparison is strict, so
    /// exactly 2 s is not enough.
    /// </summary>
    private float illuminatedTreshold = 2f;
    private float speed = 2f;
    private Treant posessedTreant = null;
    private float illuminatedTime = 0f;
    private List<Vector3> guidingPoints = new List<Vector3>();

    void Awake()
    {
        player = FindObjectOfType<Player>();
    }

    void Start()
    {
        foreach (var point in GuidingObjects)
        {
            guidingPoints.Add(point.transform.position);
        }
    }

    void Update()
    {
        // Time builds up while lit and resets when the light leaves, so a wisp that has passed the
        // threshold keeps fleeing every frame until then.
        if (Illuminated())
        {
            illuminatedTime += Time.deltaTime;
            if (illuminatedTime > illuminatedTreshold)
            {
                if (posessedTreant != null)
                    ReleaseTree(posessedTreant);
                else
                {
                    // Mirrors the player's position through the wisp, giving a point directly away
                    // from the player.
                    Vector3 awayFromPlayer = transform.position + (transform.position - player.transform.position);
                    FlyTowards(awayFromPlayer);
                }
            }
        }

        else
        {
            illuminatedTime = 0f;
            if (posessedTreant == null)
            {
                // With no guiding points and no light, the wisp stays put and logs a warning every
                // frame.
                if (guidingPoints.Any())
                {
                    Vector3 target = guidingPoints[0];

                    if (guidingPoints.Count > 1)
                    {
                        // Squared distances keep the order of real distances without a square
                        // root, and a tie keeps the earlier point. For example, from the origin
                        // (3,0,0) scores 9 and (0,0,2) scores 4, so the second point is chosen.
                        var currentMinimum = Vector3.SqrMagnitude(transform.position - guidingPoints[0]);

                        for (var i = 1; i < guidingPoints.Count; i++)
                        {
                            float newMinimum = Vector3.SqrMagnitude(transform.position - guidingPoints[i]);
                            if (newMinimum < currentMinimum)
                            {
                                currentMinimum = newMinimum;
                                target = guidingPoints[i];
                            }
                        }
                    }


                    FlyTowards(target);
                }
                else
                {
                    Debug.LogWarning("No guiding points");
                    return;
                }
            }
        }
    }

    private void FlyTowards(Vector3 target)
    {
        // MoveTowards never overshoots, so the wisp settles on the target; at speed 2 it covers 2
        // units per second.
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
    }

    private void ActivateTree(Treant treant)
    {
        treant.Active(true);
        posessedTreant = treant;
        transform.parent = treant.transform;
    }

    private void ReleaseTree(Treant treant)
    {
        treant.Active(false);
        posessedTreant = null;
        // Unparenting keeps the wisp at its current world position.
        transform.parent = null;
    }

    private bool Illuminated()
    {
        if (player == null)
            return false;
    
        return player.Flashlight.ShiningOnObject(transform.position);
    }

}
