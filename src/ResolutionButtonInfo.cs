/*
 * Carries each generated resolution button's controls, its resolution and its index into the
 * available list.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResolutionButtonInfo : MonoBehaviour
{
	public Button button;
	public Text textField;
	public Resolution resolution;
	public int index;


}
