/*
 * Shows the On graphic while the target toggle is on and the Off graphic otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSpriteSwap : MonoBehaviour
{
	public Toggle target;
	public Graphic On;
	public Graphic Off;
	private Sprite normalSprite;

	// Use this for initialization
	protected void Start()
	{
		On.enabled = target.isOn;
		Off.enabled = !target.isOn;
		// The two lines above set the starting state, and this listener keeps both graphics in
		// step with every later change.
		target.onValueChanged.AddListener((bool value) =>
		{
			On.enabled = target.isOn;
			Off.enabled = !target.isOn;
		});
	}
}
