/*
 * Tags every AudioSource in the scene. Finder gathers them and reuses or adds an AudioSourceTag on
 * each, refilling the Tag list. SetEnum works only on that list, so it must run after Finder and
 * marks each tag as Music or SFX.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceFinder : MonoBehaviour
{

    [SerializeField] List<AudioSourceTag> Tag = new List<AudioSourceTag>();
    [SerializeField] AudioSource[] FoundedObjects;

    public void Finder()
    {
        Tag.Clear();
        FoundedObjects = FindObjectsOfType<AudioSource>();
        foreach (var item in FoundedObjects)
        {
            AudioSourceTag existing = item.GetComponent<AudioSourceTag>();
            Tag.Add(existing != null ? existing : item.gameObject.AddComponent<AudioSourceTag>());
        }
    }
    public void SetEnum()
    {
        foreach (var item in Tag)
        {
            // Component.name is the GameObject's name, so only objects whose name contains "Game
            // Manager" become Music.
            if (item.name.Contains("Game Manager"))
            {
                item.AudioType = AudioTypeEnums.Music;
                continue;
            }
            item.AudioType = AudioTypeEnums.SFX;
        }
        Debug.Log("cOMPLETED.........");
    }

}
