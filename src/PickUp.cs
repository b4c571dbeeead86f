/*
 * A collectible placed in the world, plus a lazily loaded, language-dependent table of collectible
 * and story texts. PickUpThis only raises the static OnPickUp event. A listener such as
 * PickUpManager later calls Collect, which hides the object, unlocks ID in the save file, plays
 * the pickup sound and fires the follow-up events. The static table is loaded from a JSON
 * TextAsset under Resources and is reloaded when the subtitle language changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class PickUp : MonoBehaviour
{
    public delegate void PickUpAction(PickUp pickUp);
    public static event PickUpAction OnPickUp;

    static string _itemDataName = "CollectibleDescriptions";

    static CollectibleInfo _collectibles;

    public static CollectibleInfo Collectibles
    {
        get
        {
            // The first read loads whatever prevSetting holds; later reads reload only after the
            // subtitle language changes, so switching language swaps all texts on the next access.
            if (_collectibles == null || GameSettings.Instance.SubtitleLanguage != prevSetting)
            {
                _collectibles = GetCollectiblesFromFile();
                prevSetting = GameSettings.Instance.SubtitleLanguage;
            }
            return _collectibles;
        }
    }

    static GameSettings.subtitleType prevSetting;
    private static string ItemDataPath { get { return "Text/" + GameSettings.Instance.SubtitleString() + "/" + _itemDataName; } }

    #region JSON
    static CollectibleInfo GetCollectiblesFromFile(string datapath = null)
    {
        if (datapath == null)
            datapath = ItemDataPath;

        // A missing or non-text resource leaves dataContents null, and reading .text then throws.
        TextAsset dataContents = Resources.Load(datapath) as TextAsset;
        return JsonUtility.FromJson<CollectibleInfo>(dataContents.text);
    }

    #endregion

    public int ID;

    public string pickupSound = "PagePickup";
    public string pickupStinger = "PagePickupStinger";

    public Transform LookTransform;
    public GameObject CollectObject;

    public List<EventPlay> TriggerEventsAfterPickup = new List<EventPlay>();

    #region PublicInterface

    public void PickUpThis()
    {
        // With no subscriber the event is null, and nothing beyond the log happens.
        if(OnPickUp != null)
        {
            OnPickUp(this);
        }
        Debug.Log("Pickup");
    }

    public void Collect()
    {
        CollectObject.SetActive(false);
        SaveManager.ReadSaveFile().UnlockItem(ID);
        UnfabricManager.PlayEvent(pickupSound, gameObject);
        for (int i = 0; i < TriggerEventsAfterPickup.Count; i++)
        {
            if (TriggerEventsAfterPickup[i] != null)
            {
                TriggerEventsAfterPickup[i].TriggerEvent();
            }
        }
    }

    public static string StoryFromSID(int id)
    {
        // Linear search in which the first entry with a matching id wins.
        foreach (var sid in Collectibles.SID)
            if (sid.id == id)
                return sid.title;

        // When nothing matches, this message is returned as the title rather than null, unlike
        // StoryIDfromSID.
        return "Pickup.StoryFromSID(): Found no matching SID";
    }

    public static StoryID StoryIDfromSID(int id)
    {
        foreach (var sid in Collectibles.SID)
            if (sid.id == id)
                return sid;

        return null;
    }

    #endregion
}

[Serializable]
public class Collectible
{
    /// <summary>
    /// id is matched against PickUp.ID, and sid against StoryID.id.
    /// </summary>
    public int id;
    public int sid;
    public string name;
    public string description;
    public string itemdescription;
}

[Serializable]
public class CollectibleInfo
{
    public Collectible[] Collectibles;

    /// <summary>
    /// A JSON file that carries SID replaces these defaults.
    /// </summary>
    public StoryID[] SID = new StoryID[]
    {
    new StoryID(){id = 1, title = "Eriks Journal", type = StoryID.StoryType.Journal},
    new StoryID(){id = 2, title = "Villagers", type = StoryID.StoryType.Journal},
    new StoryID(){id = 3, title = "Veslefrikk", type = StoryID.StoryType.Story},
    new StoryID(){id = 4, title = "Troll eating contest", type = StoryID.StoryType.Story}
    };
}

[Serializable]
public class StoryID
{
    public string title;
    public int id;
    public StoryType type;

    [Serializable]
    public enum StoryType
    {
        Journal,
        Story
    }
}
