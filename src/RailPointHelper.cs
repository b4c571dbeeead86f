/*
 * Speed values that OnRails copies from a rail child, marking it as a changer point.
 */
using UnityEngine;

public class RailPointHelper : MonoBehaviour
{
	public float ConstantWalk = 0.3f;
	public float ConstantSprint;
	public float ControllableWalk;
	public float ControllableSprint;
	public float delay;

}
