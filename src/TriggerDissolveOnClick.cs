/*
 * Lets the player dissolve objects with the mouse: while the left button is held, the
 * DissolveEffect under the cursor is reset and the hit point stored, and on release it dissolves
 * from the last stored point.
 */
using UnityEngine;

public class TriggerDissolveOnClick : MonoBehaviour {

	Vector3 point;
	bool didHit = false;
	DissolveEffect targetEffect;

	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButton(0)) {
			RaycastHit hit;
			if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
				DissolveEffect effect = hit.collider.gameObject.GetComponent<DissolveEffect>();
				if(effect != null) {
					targetEffect = effect;
					didHit = true;
					point = hit.point;
					targetEffect.Reset();
				}
			}
		}

		if (didHit && Input.GetMouseButtonUp(0)) {
			targetEffect.TriggerDissolve(point, 1.0f, false);
			didHit = false;
		}
	}

}
