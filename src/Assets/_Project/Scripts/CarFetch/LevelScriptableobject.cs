/*
 * Editor-creatable asset holding an array of addressable references to level GameObjects.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

[CreateAssetMenu(fileName = "ChapterScriptable", menuName = "ScriptableObjects/ChapterScriptable", order = 1)]
public class LevelScriptableobject : ScriptableObject
{
    public AssetReferenceGameObject[] Levels;
}
