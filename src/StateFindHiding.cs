/*
 * State that sends a Boar to its first home point and sets AtHidingPlace when it arrives. Entering
 * starts a coroutine on the boar that requests a path, logs the result, and calls MoveTo with
 * HideEndOfPath as the completion callback. Any outcome other than Finished restarts that
 * coroutine. Exiting stops the boar walking and stops the coroutine.
 */
using System.Collections;
using Pathfinding;
using UnityEngine;
using UnityEngine.Assertions;

public class StateFindHiding : FSMState {

    private readonly Boar boar;
    private Coroutine behaviour;

    public bool AtHidingPlace;
	
	public StateFindHiding(FSMMachine fsm, Boar boar) : base (fsm) {
		stateName = "FindHiding";
        this.boar = boar;
    }

	protected override IEnumerator EnterStateCoroutine ()
	{
        Light light = boar.GetComponent<Light>();

        if(light != null)
        light.color = Color.yellow;

		AtHidingPlace = false;
	    // This runs on the boar rather than on the machine, so ExitStateCoroutine stops it through
	    // the same object.
	    behaviour = boar.StartCoroutine(FindAndGoToClosestHidingPoint());
		yield break;
	}

	protected override IEnumerator ExitStateCoroutine ()
	{
		boar.StopWalking ();
        if (behaviour != null)
            boar.StopCoroutine(behaviour);
		yield break;
	}

    IEnumerator FindAndGoToClosestHidingPoint()
    {
        var path = boar.pathfinder.StartPath(boar.transform.position, boar.homePoints[0].position);
        // The computed path is only used for logging; MoveTo below is given the target position
        // directly.
        yield return boar.StartCoroutine(path.WaitForPath());

        if (path.error)
            Debug.LogError("MultitargetPath: " + path.errorLog);
        else
            Debug.Log("StateFindHiding, found path: " + path.vectorPath.Count);

        boar.InputWeight = 1f;
        boar.SprintWeight = 0.5f;
        boar.MoveTo(boar.homePoints[0].position, boar.InputWeight, boar.SprintWeight, HideEndOfPath);
    }

    void HideEndOfPath(Character.MoveCompleteStatus status, int nodesTraveled, int nodesTotal, float time, Vector3 target)
    {
        if (status == Character.MoveCompleteStatus.Finished)
        {
            AtHidingPlace = true;
        }
        else
        {
            //Try Again
            boar.StopCoroutine(behaviour);
            behaviour = boar.StartCoroutine(FindAndGoToClosestHidingPoint());
        }
    }
}
