/*
 * Holds Inspector references to one checkpoint entry's button, event trigger, two text labels and
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Pathfinding.Serialization.JsonFx;

public class CheckpointButton : MonoBehaviour
{
	public Button Button;
	public EventTrigger EventTrigger;
	public Text StageName;
	public Text Name;
	public Image Icon;
}
