using UnityEngine;

[ExecuteInEditMode]
public class ShadowPeopleController : MonoBehaviour {
	public Material Material;
	public string Variable = "_PlayerPos";
	public Transform Tracker;

	void Update() {
		Shader.SetGlobalColor(Variable, new Color(Tracker.position.x, Tracker.position.y, Tracker.position.z));
	}
}
