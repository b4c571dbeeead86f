using System.Collections.Generic;
using UnityEngine;

// CUSTOM GLOBAL VARIABLES SYSTEM
// /////////////////////////////////////////////////////////////////

public class GlobalVariables : MonoBehaviour
{
    /// <summary>
    /// Holds the one shared store, created on demand by Instance and cleared by Reset.
    /// </summary>
    private static GlobalVariables instance;

    [SerializeField] public List<GlobalVariable> allVariables = new List<GlobalVariable>();

    private GlobalVariables() { }

    public static GlobalVariables Instance
    {
        get
        {
            // With no store yet, a new GameObject named "Global Variables" gets this component,
            // and it is cached for later calls.
            if (instance == null)
            {
                GameObject instancingObj = new GameObject();
                instancingObj.name = "Global Variables";
                instance = instancingObj.AddComponent<GlobalVariables>();
            }
            return instance;
        }
    }

    public static void Reset()
    {
        // Destroying the object and clearing the field makes the next Instance call build a fresh,
        // empty store.
        if (instance != null) Destroy(instance.gameObject);
        instance = null;
    }
    
    public int GetValue(string name)
    {
        // The requested name is lowercased before matching, so "Score" and "score" reach the same
        // entry.
        GlobalVariable result = allVariables.Find(x => x.name == name.ToLower());

        if (result != null)
            return result.value;

        // Reading an unknown name also creates it. For example, GetValue("Keys") on an empty list
        // adds ("keys", 0) and returns 0.
        allVariables.Add(new GlobalVariable(name.ToLower(), 0));   //We don't know the requested name, so initialize it
        return 0; //And return 0 from here
    }

    public void SetValue(string name, int value)
    {
        GlobalVariable result = allVariables.Find(x => x.name == name.ToLower());

        if (result != null)
            result.value = value;
        else
            allVariables.Add(new GlobalVariable(name.ToLower(), value));

    }

    public List<GlobalVariable> RetrieveList()
    {
        // Returns the live list itself, so a caller's edits change the store.
        return allVariables;
    }

    public void ReplaceList(List<GlobalVariable> newList)
    {
        // Later gets and sets work on newList itself.
        allVariables = newList;
    }

	[System.Serializable]
    public class GlobalVariable
    {
        public string name;
        public int value;

        public GlobalVariable(string name, int value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
