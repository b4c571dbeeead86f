using UnityEngine;

/// <summary>
/// A place the player respawns at. ID is scene group * 10 + slot; SceneHandler renumbers the
/// checkpoints of a scene in Awake. Walking into the trigger saves it as the current checkpoint.
/// </summary>
[RequireComponent(typeof(Collider))]
public class Checkpoint : MonoBehaviour
{
	public int ID;
	// Raised by one when the player reaches or spawns at this checkpoint, so events can check it.
	public string globalVariable;

	private bool active = true;

	/// <summary>
	/// Puts the player at this checkpoint, facing the way it faces.
	/// </summary>
	public void SpawnPlayer(GameObject player)
	{
		player.transform.position = transform.position;
		player.transform.rotation = transform.rotation;
	}

	public void IncreaseGlobalVariable()
	{
		if (!string.IsNullOrEmpty(globalVariable))
		{
			GlobalVariables.Instance.SetValue(globalVariable, GlobalVariables.Instance.GetValue(globalVariable) + 1);
		}
	}

	/// <summary>
	/// A deactivated checkpoint no longer saves when the player enters it.
	/// </summary>
	public void DeactivateCheckpoint()
	{
		active = false;
	}

	/// <summary>
	/// Saves on the first player entry and deactivates this and every earlier checkpoint, so
	/// walking back cannot save an older one.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
		if (active && col.gameObject.layer == LayersAndTags.Player_Layer)
		{
			SceneHandler.SaveCheckpoint(ID);
			IncreaseGlobalVariable();
			foreach (Checkpoint checkpoint in SceneHandler.Instance.checkpoints)
			{
				if (checkpoint.ID <= ID)
				{
					checkpoint.DeactivateCheckpoint();
				}
			}
		}
	}
}
