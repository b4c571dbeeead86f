/*
 * A state-machine state that makes the Huldra circle the player at a set distance. On entry it
 * screams and starts a coroutine on the Huldra that, every movementUpdateRate seconds, picks a
 * reachable ground point on a line out from the player and walks there, turning that line once it
 * is near the player. Each frame, StateUpdate tunes sprinting, the light-hurt animation and
 * hissing, and raises notFunAnymore when the player gets too close or play time runs out. Exit
 * stops the coroutine and shortens the next session.
 */
using UnityEngine;

public class HuldraPlay : FSMState
{
	private Huldra huldra;

	private Coroutine pathUpdate;

	private float playDuration;

	private float movementUpdateRate = 2f;

	private Vector3 playPosition = Vector3.zero;

	private RaycastHit rayHit = default(RaycastHit);

	public bool notFunAnymore;

	public HuldraPlay(FSMMachine fsm, Huldra huldra)
		: base(fsm)
	{
		stateName = "Play";
		this.huldra = huldra;
	}

	protected override System.Collections.IEnumerator EnterStateCoroutine()
	{
		playDuration = 0f;
		notFunAnymore = false;
		UnfabricManager.PlayEvent("HuldraScream", huldra.gameObject);
		pathUpdate = huldra.StartCoroutine(PlayPathUpdate(movementUpdateRate));
		yield break;
	}

	protected override void StateUpdate()
	{
		if (!huldra.immuneToLight)
		{
			// Caps sprint by time since the last light hurt, e.g. 0.3 seconds after a hit, at most
			// 0.3.
			huldra.SprintWeight = Mathf.Min(huldra.SprintWeight, Mathf.Clamp01(huldra.beingHurt.TimeSinceTrue));
		}
		huldra.Animator.SetBool("LightHurt", huldra.beingHurt.TimeSinceTrue < 0.5f && !huldra.immuneToLight);
		if (!UnfabricManager.IsEventActive("HuldraRandomHiss", huldra.gameObject))
		{
			UnfabricManager.PlayEvent("HuldraRandomHiss", huldra.gameObject);
		}
		Vector3 toPlayPosition = playPosition - huldra.transform.position;
		float distToPlayPosition = toPlayPosition.magnitude;
		if (distToPlayPosition < 10f)
		{
			// Slows on arrival: 6 units away gives 0.5, 1 unit or less gives 0.
			huldra.SprintWeight = Mathf.Clamp01((distToPlayPosition - 1f) * 0.1f);
		}
		Vector3 toPlayer = huldra.PlayerCharacter.transform.position - huldra.transform.position;
		float distToPlayer = toPlayer.magnitude;
		// The timer starts once the player is within 1.2 times playDistance, then keeps running.
		if (playDuration > 0f || distToPlayer < huldra.playDistance * 1.2f)
		{
			playDuration += Time.deltaTime;
		}
		if (distToPlayer < huldra.tooClose || playDuration > huldra.maxPlayTime)
		{
			notFunAnymore = true;
		}
		GlobalVariables.Instance.SetValue("HuldraDistance", (int)(huldra.transform.position - huldra.PlayerCharacter.transform.position).magnitude);
	}

	private System.Collections.IEnumerator PlayPathUpdate(float delay)
	{
		Vector3 playDirection = huldra.transform.position - huldra.PlayerCharacter.transform.position;
		playDirection.y = 0f;
		playDirection = playDirection.normalized;
		// Random.Range(0, 2) gives 0 or 1, so rotDir is -1 or 1, one fixed turning side per
		// session.
		float rotDir = (float)(Random.Range(0, 2) - 0.5) * 2f;
		while (true)
		{
			Vector3 preyPosition = huldra.PlayerCharacter.transform.position;
			playPosition = Vector3.zero;
			// Tries points from full playDistance (i = 5, factor 1.0) down to the player; the
			// first accessible ground hit wins, else the player's own position.
			for (int i = 5; i >= 0; i--)
			{
				Vector3 rayOrigin = preyPosition + playDirection * huldra.playDistance * (i * 0.2f) + Vector3.up * 30f;
				if (Physics.Raycast(rayOrigin, Vector3.down, out rayHit, 60f, LayersAndTags.AllWalkableLayers_Mask))
				{
					playPosition = rayHit.point;
					if (huldra.IsPointAccessible(playPosition))
					{
						break;
					}
				}
				if (i == 0)
				{
					playPosition = preyPosition;
				}
			}
			Vector3 toPlayPosition = playPosition - huldra.transform.position;
			float sprint = (toPlayPosition.magnitude > 10f) ? 1f : 0f;
			huldra.MoveTo(playPosition, 1f, sprint);
			float distToPrey = (preyPosition - huldra.transform.position).magnitude;
			if (distToPrey < huldra.playDistance * 1.5f)
			{
				playDirection = Quaternion.AngleAxis(30f * rotDir * (huldra.beingBothered.IsTrue ? 2f : 1f), Vector3.up) * playDirection;
			}
			yield return new WaitForSeconds(delay);
		}
	}

	protected override System.Collections.IEnumerator ExitStateCoroutine()
	{
		// Each session ends sooner than the last.
		huldra.maxPlayTime -= huldra.playTimeReduction;
		if (pathUpdate != null)
		{
			huldra.StopCoroutine(pathUpdate);
		}
		huldra.StopWalking();
		yield break;
	}
}
