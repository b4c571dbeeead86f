/*
 * Lets the player pan the camera over an area. Activation turns off player control and flies the
 * camera to Overview over about 1 s, then shows the GUI and starts reading input. The stick moves
 * along W–E and S–N, and sprint minus sneak zooms from Overview toward the panned point. All three
 * values are clamped to 0..1. MENU_BACK restores control, hides the GUI and clears the trigger's
 * triggered flag so the event can fire again.
 */
using System.Collections;
using UnityEngine;

public class ItemPanView : MonoBehaviour
{
    public EventPlay trigger;
    public Transform N;
    public Transform S;
    public Transform W;
    public Transform E;
    public Transform Overview;
    public Transform gui;
    public CameraControl cam;
    public MovementBiped movement;
    public VirtualGamepad pad;
    public float panSpeed = 1f;
    public float zoomSpeed = 1f;

    bool activated;
    bool active;
    float localX;
    /// <summary>
    /// Pan values persist between activations; only zoom is reset, so the first pan starts at the N
    /// end of the S–N axis.
    /// </summary>
    float localY = 1;
    float localZoom;

    void Update()
    {
        if (!active)
            return;

        if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK))
        {
            Deactivate();
            return;
        }

        Vector2 move = PlayerInput.ProcessMovementInput();
        float x = move.x;
        float y = move.y;
        float zoom = PlayerInput.GetValue(PlayerInput.Buttons.GAME_SPRINT) - PlayerInput.GetValue(PlayerInput.Buttons.GAME_SNEAK);

        localX = Mathf.Clamp01(localX + x * panSpeed * Time.deltaTime);
        localY = Mathf.Clamp01(localY + y * panSpeed * Time.deltaTime);
        localZoom = Mathf.Clamp01(localZoom + zoom * zoomSpeed * Time.deltaTime);

        cam.transform.position = PanViewPosition(localX, localY, localZoom);
    }
    Vector3 PanViewPosition(float x, float y, float zoom)
    {
        Vector3 westEast = Vector3.Lerp(W.position, E.position, x);
        Vector3 southNorth = Vector3.Lerp(S.position, N.position, y);
        // The midpoint of the two axis points; for example x=0 and y=1 gives the average of the W
        // and N positions.
        Vector3 widthLength = Vector3.Lerp(westEast, southNorth, 0.5f);
        // Zoom 0 keeps the camera at Overview; zoom 1 puts it on the panned point.
        return Vector3.Lerp(Overview.position, widthLength, zoom);
    }
    void Activate()
    {
        // activated stays true during the fly-in and while panning, so a second activation is
        // ignored until Deactivate.
        if (activated)
            return;

        localZoom = 0f;
        StartCoroutine(ActivationRoutine());
    }
    void Deactivate()
    {
        activated = false;
        active = false;
        EnablePlayer(true);

        trigger.triggered = false;
        gui.gameObject.SetActive(false);
    }
    IEnumerator ActivationRoutine()
    {
        activated = true;
        EnablePlayer(false);

        Transform camera = cam.transform;
        Vector3 originPos = camera.position;
        Quaternion originRot = camera.rotation;
        for (float elapsed = 0; elapsed < 1; elapsed += Time.deltaTime)
        {
            camera.position = Vector3.Lerp(originPos, Overview.position, elapsed);
            camera.rotation = Quaternion.Lerp(originRot, Overview.rotation, elapsed);
            // Elapsed advances by frame time, so the fly-in takes about 1 s; the snap afterwards
            // covers the final step.
            yield return new WaitForEndOfFrame();
        }
        camera.position = Overview.position;
        camera.rotation = Overview.rotation;

        gui.gameObject.SetActive(true);
        active = true;
    }
    void EnablePlayer(bool enable = true)
    {
        movement.enabled = enable;
        pad.enabled = enable;
        cam.enabled = enable;
        // Also sets GameManager's PlayerOccupied flag to the opposite of enable.
        GameManager.Instance.PlayerOccupied = !enable;
    }
}
