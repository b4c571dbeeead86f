/*
 * Marks a door's ID as opened in the save file, then refreshes door achievement progress.
 */
using UnityEngine;

public class DoorID : MonoBehaviour
{
	public int ID;

	public int FullID
	{
		get { return ID; }
	}

	public void DoorOpened()
	{
		SaveManager.ReadSaveFile().UnlockDoorOpened(FullID);
		AchievementsAndStats.UpdateDoorsProgress();
	}
}
