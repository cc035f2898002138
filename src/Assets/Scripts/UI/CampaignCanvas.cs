/*
 * Highlights one world among the serialized level entries by scaling its object up. LevelUpdate
 * grows each entry whose world type matches the given name to 1.2 times size and returns every
 * other entry to normal scale. Start selects SPACE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.SceneManagement;

[Serializable]
public class LevelDatabase
{
    public WorldType levelType;
    public GameObject Obj_Level;
    public GameObject Obj_Lock;
    public bool Lock;
    public bool Completed;
}
public class CampaignCanvas : MonoBehaviour
{
   
     public List<LevelDatabase> LevelData;
     
    public WorldType ActiveLevelType = WorldType.SPACE;

    private WorldType ActiveLevel;
    void Start()
    {
        LevelUpdate("SPACE");
            }

  public void LevelUpdate(string worldType)
    {
        foreach (var item in LevelData)
        {
            // The enum is compared by its name text, so the argument must match exactly, as in
            // "SPACE". A name that matches nothing leaves every entry at normal scale.
            if (item.levelType.ToString() == worldType)
            {
                item.Obj_Level.transform.localScale = Vector3.one * 1.2f;
            }
            else
            {
                item.Obj_Level.transform.localScale = Vector3.one;
            }
        }
    }
}
