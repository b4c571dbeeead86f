using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the achievements unlocked and the stats set during this run and logs each change. No
/// platform service is reached from here.
/// </summary>
public static class AchievementsAndStats
{
	public enum Achievement
	{
		COMPLETE_STAGE0,
		COMPLETE_STAGE1,
		COMPLETE_STAGE2,
		COMPLETE_ERIKCABIN,
		COMPLETE_STAGE3,
		COMPLETE_STAGE4,
		COMPLETE_STAGE5,
		KILL_BY_BOAR,
		KILL_BY_HULDRA,
		KILL_BY_TROLL,
		KILL_BY_WOLF
	}

	public enum Stat
	{
		chapter_complete,
		player_death,
		collectibles_found,
		doors_opened
	}

	public static readonly HashSet<Achievement> Unlocked = new HashSet<Achievement>();
	public static readonly Dictionary<Stat, int> Stats = new Dictionary<Stat, int>();

	// The save file holds ten ints of eight flags each for items and for opened doors.
	private const int _saveFlagCount = 80;

	/// <summary>
	/// Unlocking twice logs only the first time.
	/// </summary>
	public static void UnlockAchievement(Achievement achievement)
	{
		if (Unlocked.Add(achievement))
		{
			Debug.Log("Achievement unlocked: " + achievement);
		}
	}

	public static void SetStat(Stat stat, int value)
	{
		Stats[stat] = value;
		Debug.Log("Stat " + stat + " set to " + value);
	}

	/// <summary>
	/// Brings every stat kept in the save file up to date, e.g. at boot.
	/// </summary>
	public static void UpdateAllProgress()
	{
		SetStat(Stat.player_death, SaveManager.ReadSaveFile().Deaths);
		UpdateCollectibleProgress();
		UpdateDoorsProgress();
	}

	public static void UpdateCollectibleProgress()
	{
		SetStat(Stat.collectibles_found, CountFlags(SaveManager.ReadSaveFile().IsItemUnlocked));
	}

	public static void UpdateDoorsProgress()
	{
		SetStat(Stat.doors_opened, CountFlags(SaveManager.ReadSaveFile().IsDoorOpened));
	}

	private static int CountFlags(System.Func<int, bool> isSet)
	{
		int count = 0;
		for (int id = 0; id < _saveFlagCount; id++)
		{
			if (isSet(id))
			{
				count++;
			}
		}
		return count;
	}
}
