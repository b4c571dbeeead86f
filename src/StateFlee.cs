/*
 * State that keeps a character running away from the player. Entering starts FleeFromTarget on the
 * character, which requests a FleePath away from the player and moves to that path's last point.
 * When the move ends, EndFleePath starts a new search, so the loop continues until exit stops the
 * walking and the coroutine. Fleeing is true only while a move is under way.
 */
using System.Collections;
using Pathfinding;
using UnityEngine;

public class StateFlee : CharacterBaseState
{
    private Coroutine behavour;
    public bool Fleeing = false;

	int fleePathCost
	{
		// Search length passed to FleePath; the default FleeDistance of 40 gives 4000.
		get { return FleeDistance * 100;}
	}
	public int FleeDistance = 40;

    public StateFlee(FSMMachine fsm, Character c) : base(fsm, c)
    {
        stateName = "Flee";
    }

    protected override void StateUpdate()
    {
        base.StateUpdate();
    }

    protected override IEnumerator EnterStateCoroutine()
    {
        var light = character.GetComponent<Light>();
        if (light != null)
            light.color = Color.white;
        behavour = character.StartCoroutine(FleeFromTarget(character.PlayerCharacter.gameObject, fleePathCost));

        yield break;
    }

    private IEnumerator FleeFromTarget(GameObject target, int distance)
    {
        var fleePath = FleePath.Construct(character.transform.position, target.transform.position, distance);
        // Horizontal direction from the player to the character, scaled by the search length. For
        // example, a character at the origin and a player at (3,5,4) gives (-0.6,0,-0.8) times
        // 4000.
        var direction = Vector3.ProjectOnPlane(character.transform.position - target.transform.position, Vector3.up);
        direction.Normalize();
        direction *= distance;
        fleePath.aim = character.transform.position + direction;
        fleePath.aimStrength = 1;

        Path path = character.pathfinder.StartPath(fleePath);

        yield return character.StartCoroutine(path.WaitForPath());

        if (path.error)
            Debug.Log("Tried to flee: " + path.errorLog);
        else
        {
            Fleeing = true;
            fleePath.Claim(this);

            character.SprintWeight = 1f;
            character.InputWeight = 1f;
            character.MoveTo(path.vectorPath[path.vectorPath.Count - 1], character.InputWeight, character.SprintWeight, EndFleePath);
        }
    }

    void EndFleePath(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time,
        Vector3 target)
    {
        Fleeing = false;
        // This runs whatever the completion status, so every finished or failed move starts a new
        // search.
        behavour = character.StartCoroutine(FleeFromTarget(character.PlayerCharacter.gameObject, fleePathCost));
    }

    protected override IEnumerator ExitStateCoroutine()
    {
        character.StopWalking();
        if (behavour != null)
            character.StopCoroutine(behavour);

        yield break;
    }
}
