using UnityEngine;

[ExecuteInEditMode]
public class ShadowPeopleController : MonoBehaviour {
	public Material Material;
	public string Variable = "_PlayerPos";
	public Transform Tracker;

	void Update() {
		// In the editor the component runs before a Tracker is assigned.
		if (Tracker == null) return;
		Shader.SetGlobalColor(Variable, new Color(Tracker.position.x, Tracker.position.y, Tracker.position.z));
	}
}
