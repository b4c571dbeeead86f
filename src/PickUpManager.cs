/*
 * Shows a close-up reading view when a PickUp raises OnPickUp while this component is enabled.
 * OnPickup fills the title, subtitle and body text from the collectible table and starts
 * HandlePickUp. That routine locks player control, glides PlayerGhost to the pickup's
 * LookTransform and holds until Update sees MENU_BACK and clears active. It then glides back,
 * calls Collect on the pickup and restores control. The active flag links Update to the coroutine,
 * and handleflashlight links HandlePickUp to MoveTransformTo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;

public class PickUpManager : MonoBehaviour
{
    public GameObject PlayerGhost;
    public GameObject OverlayGameObject;
    public GameObject ClearTextBackground;
    public GameObject TextHolder;
    public Text OverlayText;
    public Text Title;
    public Text Subtitle;
    public ScrollRect ScrollRect;
    public List<MonoBehaviour> DisableBehaviours;

    public float CameraSnapSpeed = 1;

    bool active;

    private PositionInfo original;
    private PositionInfo target;
    private bool handleflashlight = false;

    struct PositionInfo
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    #region Event
    void OnEnable()
    {
        PickUp.OnPickUp += OnPickup;
    }

    void Update()
    {
        if (active)
        {
            if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK))
            {
                ActivateClearText(false);
                active = false;
            }
            if (PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT))
            {
                // Toggles the full text view on and off; MENU_BACK always closes it and ends the
                // reading.
                ActivateClearText(!ScrollRect.gameObject.activeSelf);
            }
            
            if (ScrollRect.verticalScrollbar.gameObject.activeInHierarchy)
            {
                // Reselects the scrollbar every frame while it is shown, so it stays the
                // EventSystem's selected object.
                EventSystem.current.SetSelectedGameObject(ScrollRect.verticalScrollbar.gameObject);
            }
        }
    }

    void ActivateClearText(bool activate)
    {
        ScrollRect.gameObject.SetActive(activate);
        ClearTextBackground.SetActive(activate);
        TextHolder.gameObject.SetActive(activate);
    }

    void OnPickup(PickUp pickup)
    {
        // Throws further down if no collectible or story matches, since collectible and story are
        // used without null checks.
        var collectible = PickUp.Collectibles.Collectibles.FirstOrDefault(p => p.id == pickup.ID);

        // The coroutine runs up to its first yield before the texts below are set.
        StartCoroutine(HandlePickUp(pickup));

        ActivateClearText(false);

        StoryID story = PickUp.StoryIDfromSID(collectible.sid);
        // Journal stories show description; every other type shows itemdescription.
        OverlayText.text = story.type == StoryID.StoryType.Journal ? collectible.description : collectible.itemdescription;

        Title.text = collectible.name;
        Subtitle.text = story.title;
    }

    #endregion

    IEnumerator HandlePickUp(PickUp pickup)
    {
        CameraControl control = PlayerGhost.GetComponentInChildren<CameraControl>();
        Player actor = control.actors[control.ActorIndex];
        
        // Records whether the flashlight was on; MoveTransformTo turns it off halfway through the
        // approach, and the end of this routine turns it back on.
        if(actor.Flashlight != null)
        {
            handleflashlight = actor.Flashlight.enabled;
        }
        else
        {
            handleflashlight = false;
        }

        EnablePlayer(false);
        GameManager.Instance.PlayerOccupied = true;

        original = new PositionInfo() { position = PlayerGhost.transform.position, rotation = PlayerGhost.transform.rotation };
        target = new PositionInfo() { position = pickup.LookTransform.position, rotation = pickup.LookTransform.rotation };

        foreach (var item in DisableBehaviours)
            if (item != null)
                item.enabled = false;

        // Waiting on the nested coroutine holds this routine until the glide has finished.
        yield return StartCoroutine(MoveTransformTo(PlayerGhost.transform, original, target, CameraSnapSpeed));

        OverlayGameObject.SetActive(true);
        active = true;

        // Blocks until Update clears active on MENU_BACK.
        while (active)
            yield return new WaitForEndOfFrame();

        ActivateClearText(false);

        foreach (var item in DisableBehaviours)
            if (item != null)
                item.enabled = true;

        yield return StartCoroutine(MoveTransformTo(PlayerGhost.transform, target, original, CameraSnapSpeed));

        // Collect runs only after the return glide, so the object is hidden and saved after the
        // view has closed.
        pickup.Collect();

        EnablePlayer(true);
        GameManager.Instance.PlayerOccupied = false;

        OverlayGameObject.SetActive(false);

        // The stinger and the collectible progress update come 0.7 s after control returns.
        yield return new WaitForSeconds(0.7f);

        UnfabricManager.PlayEvent(pickup.pickupStinger, null);

        AchievementsAndStats.UpdateCollectibleProgress();

        if (handleflashlight)
        {
            actor.Flashlight.enabled = true;
        }
    }

    #region Logic

    void EnablePlayer(bool enable = true)
    {
        CameraControl cam = PlayerGhost.GetComponentInChildren<CameraControl>();
        cam.enabled = enable;

        Player actor = cam.actors[cam.ActorIndex];
        actor.Movement.enabled = enable;
        actor.gamepad.enabled = enable;
    }

    /// <summary>
    /// moveDuration receives CameraSnapSpeed as seconds, so a value of 2 makes each glide last
    /// about two seconds.
    /// </summary>
    IEnumerator MoveTransformTo(Transform ob, PositionInfo start, PositionInfo target, float moveDuration)
    {
        float elapsed = 0;
        float t = 0;
        bool flashLightHalfPointHandled = false;

        while (t < 1)
        {
            // t is computed before it is applied, so the final loop step can overshoot 1. The
            // exact assignment after the loop corrects this. A moveDuration of zero gives NaN.
            t = elapsed / moveDuration;

            // Vector3.Slerp also interpolates direction about the world origin, so the path bends
            // around the origin instead of running straight.
            ob.position = Vector3.Slerp(start.position, target.position, t);
            ob.rotation = Quaternion.Slerp(start.rotation, target.rotation, t);

            yield return new WaitForEndOfFrame();
            elapsed += Time.deltaTime;

            // Fires once, on the first frame where t has passed 0.5.
            if (t > 0.5f && !flashLightHalfPointHandled)
            {
                flashLightHalfPointHandled = true;
                if (handleflashlight)
                {
                    CameraControl cam = PlayerGhost.GetComponentInChildren<CameraControl>();

                    Player actor = cam.actors[cam.ActorIndex];
                    actor.Flashlight.enabled = false;
                }
            }
        }

        ob.position = target.position;
        ob.rotation = target.rotation;
    }

    void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so repeated enabling never leaves more than one
        // handler.
        PickUp.OnPickUp -= OnPickup;
    }

    #endregion
}
