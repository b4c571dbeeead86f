/*
 * State in which a character that implements ICanHide hides and later chooses where to come out.
 * Entering runs the character's Hide coroutine at its current hiding place. Once HideMinimum
 * seconds have passed in the state, StateUpdate recomputes every frame which hiding spots are far
 * enough from the player and have their line to the player blocked, and sets CanGoOutOfHiding when
 * any exist. Exiting runs GoOutOfHiding at the current place when there is only one spot;
 * otherwise it uses the closest valid exit point, falling back to all spots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Pathfinding;

public class StateHiding : CharacterBaseState
{

    /// <summary>
    /// The same object as character, held under its interface type.
    /// </summary>
    private readonly ICanHide charICanHide;

    public interface ICanHide
    {
        List<GameObject> HidingSpots();
        IEnumerator Hide(GameObject targetLocationGameObject);
        IEnumerator GoOutOfHiding(GameObject targetLocationGameObject);
        GameObject CurrentHidingPlace { get; set; }
    }

    public float HideMinimum = 10;
    public float SpawnDistance = 20;

    public bool CanGoOutOfHiding;
    List<GameObject> exitPoints = new List<GameObject>();

    /// <summary>
    /// The base call casts to Character, so the object passed in must be a Character.
    /// </summary>
    public StateHiding(FSMMachine fsm, ICanHide canHide) : base(fsm, (Character)canHide)
    {
        stateName = "Hiding";
        charICanHide = canHide;

        var canHideObject = canHide as Character;
        if (canHideObject != null)
        {
            character = canHideObject;
        }
        else
        {
            throw new System.Exception("StateHiding: ICanHide not a character");
        }
    }

    protected override void StateUpdate ()
    {
        // Before HideMinimum seconds have passed, exitPoints and CanGoOutOfHiding keep their
        // previous values.
        if (GetTimeInState() < HideMinimum)
            return;

        exitPoints = FindValidExitPoints(charICanHide.HidingSpots(), character.PlayerCharacter.gameObject, SpawnDistance);
        CanGoOutOfHiding = exitPoints.Count > 0;
    }

    public List<GameObject> FindValidExitPoints(List<GameObject> points, GameObject hideFrom, float spawnDistance)
    {
        List<GameObject> exitpoints = new List<GameObject>();

        foreach (GameObject point in points)
        {
            // Only spots farther than spawnDistance from hideFrom qualify.
            if (Vector3.Distance(hideFrom.transform.position, point.transform.position) > spawnDistance)
            {
                // The ray's direction and length come from the character's PlayerCharacter and the
                // SpawnDistance field, not from the hideFrom and spawnDistance parameters.
                LayerMask raycastLayerMask = LayersAndTags.GraphicsCollider_Mask | LayersAndTags.Terrain_Mask |
                                                   LayersAndTags.Default_Mask | LayersAndTags.Enemy_Mask;

                // The ray starts at the point and aims at the player, and is limited to
                // SpawnDistance; any hit on these layers counts as a blocked view.
                if (Physics.Raycast(point.transform.position, character.PlayerCharacter.transform.position - point.transform.position, SpawnDistance, raycastLayerMask))
                {
                    Debug.Log("Found a hiding spot");
                    exitpoints.Add(point);
                }
                else
                {
                    Debug.Log("Did not find something blocking the view of " + point.name + "and the player");
                }
            }
        }
        return exitpoints;
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        var light = character.GetComponent<Light>();
        if (light != null)
            light.color = Color.blue;

        yield return character.StartCoroutine(charICanHide.Hide(charICanHide.CurrentHidingPlace));
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        // This only logs the empty case; execution continues afterwards.
        if (!charICanHide.HidingSpots().Any() && !exitPoints.Any())
        {
            Debug.LogError(character.name + ": no points to spawn from! Are you sure there are any in scene?");
        }
        if (charICanHide.HidingSpots().Count == 1)
        {
            //if we only got one hiding place, then we probably need to go there since number of spawnpoints = number of hiding places
            yield return character.StartCoroutine(charICanHide.GoOutOfHiding(charICanHide.CurrentHidingPlace));
        }
        else
        {
            // Exit points cached by StateUpdate are reused and are recomputed only when none were
            // found.
            if (exitPoints == null || !exitPoints.Any())
            {
                exitPoints = FindValidExitPoints(charICanHide.HidingSpots(), character.PlayerCharacter.gameObject,
                    SpawnDistance);

                //No valid exit point was found, so fall back to all hiding spots.
                if (!exitPoints.Any())
                {
                    exitPoints = charICanHide.HidingSpots();
                }
            }
                


            // Linear search for the point nearest the character. For example, distances of 12, 5
            // and 8 pick the second point.
            GameObject closestPoint = exitPoints[0];
            float shortestDistance = Vector3.Distance(closestPoint.transform.position, character.transform.position);

            if (exitPoints.Count > 1)
            {
                for (int i = 1; i < exitPoints.Count; i++)
                {
                    float thisDistance = Vector3.Distance(exitPoints[i].transform.position, character.transform.position);
                    if (thisDistance < shortestDistance)
                    {
                        closestPoint = exitPoints[i];
                        shortestDistance = thisDistance;
                    }
                }
            }

            // The character comes out at the chosen point, not at its current hiding place.
            yield return character.StartCoroutine(charICanHide.GoOutOfHiding(closestPoint));
        }


    }
}
