/*
 * Serializable container that holds every dialogue clip's subtitle entries and is filled from
 * JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DialogueDatabase {
  public List<DialogueObject> allDialogueObjects = new List<DialogueObject>();
}
