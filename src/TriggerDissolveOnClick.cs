using UnityEngine;

public class TriggerDissolveOnClick : MonoBehaviour {

	Vector3 point;
	bool didHit = false;
	DissolveEffect targetEffect;

	// Update is called once per frame
	void Update () {
		// While held, each frame re-aims at the object under the cursor and resets its effect, so
		// the dissolve starts from the last hit point.
		if (Input.GetMouseButton(0)) {
			RaycastHit hit;
			if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
				targetEffect = hit.collider.gameObject.GetComponent<DissolveEffect>();
				if(targetEffect != null) {
					didHit = true;
					point = hit.point;
					targetEffect.Reset();
				}
			}
		}

		// didHit is never cleared, so a release over empty space still dissolves the last target.
		if (didHit && Input.GetMouseButtonUp(0)) {
			targetEffect.TriggerDissolve(point, 1.0f, false);
		}
	}

}
