using System;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// One collectible row under a CollectibleMenuGroup header. hierarchyIndex is set by
/// CollectionPanel.OnEnable.
/// </summary>
[Serializable]
public class CollectibleMenuItem
{
    public int ID;
    public Selectable Selectable;
    public int hierarchyIndex;

    /// <summary>
    /// Writes the collectible's name and text into the panel once it has been picked up; a locked
    /// item clears them.
    /// </summary>
    public void Show(CollectionPanel panel)
    {
        if (!SaveManager.ReadSaveFile().IsItemUnlocked(ID))
        {
            panel.ContentHeader.text = String.Empty;
            panel.Contentfield.text = String.Empty;
            return;
        }
        var collectible = PickUp.Collectibles.Collectibles.FirstOrDefault(p => p.id == ID);
        panel.ContentHeader.text = collectible.name;
        panel.Contentfield.text = panel.panelType == StoryID.StoryType.Journal ? collectible.description : collectible.itemdescription;
    }
}
