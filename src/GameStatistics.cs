/*
 * Keeps one lazily created set of counters for distance travelled and reflectors seen, each
 * tracked for the current scene and as a running total; failing a scene removes its share from the
 * totals, while completing a scene or starting a level only clears the scene counters.
 */
using UnityEngine;

public class GameStatistics {
	
	private static GameStatistics instance;
	private float metersTraversedInScene = 0;
	private float metersTraversedInTotal = 0;
	private int reflectorsSeenInScene = 0;
	private int reflectorsSeenInTotal = 0;
	
	private GameStatistics() {
		
	}
	
	public static GameStatistics Instance {
		get {
			if(instance == null) {
				instance = new GameStatistics();
			}

			return instance;
		}
	}

	public static void Reset() {
		instance = new GameStatistics();
	}

	public void FailedScene() {
		// The scene amounts are subtracted before they are zeroed; reversing the order would leave
		// the totals unchanged.
		metersTraversedInTotal -= metersTraversedInScene;
		metersTraversedInScene = 0;
		reflectorsSeenInTotal -= reflectorsSeenInScene;
		reflectorsSeenInScene = 0;
	}

	public void CompletedScene() {
		metersTraversedInScene = 0;
		reflectorsSeenInScene = 0;
	}

	public void AddMetersTraversed(float meters) {
		metersTraversedInScene += meters;
		metersTraversedInTotal += meters;
	}

	public void AddReflectorsSeen() {
		reflectorsSeenInScene++;
		reflectorsSeenInTotal++;
		// Reflector counts are copied into GlobalVariables on every increment, but meter counts
		// are not.
		GlobalVariables.Instance.SetValue("reflectorsSeenInScene", reflectorsSeenInScene);
		GlobalVariables.Instance.SetValue("reflectorsSeenInTotal", reflectorsSeenInTotal);
	}
	
	public float GetMetersTraversed() {
		return metersTraversedInScene;
	}

	public int GetReflectorsSeen() {
		return reflectorsSeenInScene;
	}

	public void NotifyOfNewLevel() {
		metersTraversedInScene = 0;
		reflectorsSeenInScene = 0;
	}
	
}
