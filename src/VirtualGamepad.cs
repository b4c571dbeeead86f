using UnityEngine;

/// <summary>
/// The input a character moves by. The player's reads PlayerInput each frame, movement turned to
/// follow the camera; other characters, and the player while scripts drive it, get their values
/// from SetMovementInput, SprintValue and SneakValue.
/// </summary>
public class VirtualGamepad : MonoBehaviour
{
	public float SprintValue;
	public float SneakValue;

	/// <summary>
	/// World space direction, its length the amount from 0 to 1.
	/// </summary>
	public Vector3 MovementInput { get; private set; }

	/// <summary>
	/// True only in the frame the flashlight button goes down.
	/// </summary>
	public bool FlashlightButton { get; private set; }

	private bool readPlayerInput;

	void Awake()
	{
		readPlayerInput = GetComponent<Player>() != null;
	}

	/// <summary>
	/// Switches between the player's input and the values scripts set. Scripts taking over keep
	/// the last values read until they set their own.
	/// </summary>
	public void ReadPlayerInput(bool read)
	{
		readPlayerInput = read;
	}

	public void SetMovementInput(Vector3 movement)
	{
		MovementInput = movement;
	}

	void Update()
	{
		FlashlightButton = false;
		if (!readPlayerInput)
		{
			return;
		}

		// Forward on the stick walks the way the camera looks, flattened onto the ground.
		Vector2 input = PlayerInput.ProcessMovementInput();
		Transform cam = Camera.main.transform;
		Vector3 forward = Vector3.ProjectOnPlane(cam.forward, Vector3.up).normalized;
		Vector3 right = Vector3.ProjectOnPlane(cam.right, Vector3.up).normalized;
		Vector3 movement = forward * input.y + right * input.x;
		MovementInput = movement.sqrMagnitude > 1f ? movement.normalized : movement;

		SprintValue = PlayerInput.GetValue(PlayerInput.Buttons.GAME_SPRINT);
		SneakValue = PlayerInput.GetValue(PlayerInput.Buttons.GAME_SNEAK);
		FlashlightButton = PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_FLASHLIGHT);
	}

	/// <summary>
	/// A disabled gamepad gives no input, so the character stops.
	/// </summary>
	void OnDisable()
	{
		MovementInput = Vector3.zero;
		SprintValue = 0f;
		SneakValue = 0f;
		FlashlightButton = false;
	}
}
