/*
 * Labels an AudioSource's object as SFX or music for AudioManager's volume pass.
 */
using UnityEngine;

public class AudioSourceTag : MonoBehaviour
{
    public AudioTypeEnums AudioType;
}
public enum AudioTypeEnums
{
    SFX = 0,
    Music = 1,
}
