/*
 * Avatar selection panel. Each time it is enabled, it takes the avatar list from GameDataManager
 * and marks each avatar owned or selected from the player's saved data. It then sets each button's
 * icon and whether it can be clicked. Button clicks record a choice through SetSelectedId, and
 * AvtarExitButton commits it by sending it to GameDataManager and updating the profile picture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Avtar
{
    public string id;
    public Sprite icon;
    public bool owned = false;
    public bool selected = false;
}

//Class to handle the data of available Avtars
public class AvtarPanel : MonoBehaviour
{
    public Avtar SelectedAvtar;
    [SerializeField] private Image ProfileImage;
    public Avtar[] avtars;
    public Button[] Button;
    [SerializeField] private int SelectedAvtarNum;

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        avtars = GameDataManager.instance.avtars;
        MatchAvtar();
        SetImage();
    }

    private void SetProfileImage(Sprite image)
    {
        ProfileImage.sprite = image;
    }

    private void SetImage()
    {
        // Button needs at least as many entries as avtars, matched index for index.
        for (int i = 0; i < avtars.Length; i++)
        {
            Button b = Button[i];
            Avtar avtar = avtars[i];
            b.GetComponent<Image>().sprite = avtars[i].icon;
            b.interactable = avtar.owned;
            if (avtar.selected)
            {
                SelectedAvtar = avtar;
                SelectedAvtarNum = i;
                SetProfileImage(avtar.icon);
            }
        }
    }

    public void SetSelectedId(int i)
    {
        SelectedAvtarNum = i;
        SelectedAvtar = avtars[SelectedAvtarNum];
    }

    public void AvtarExitButton()
    {
        foreach (Avtar avtar in avtars)
        {
            avtar.selected = false;
        }

        SetAvtar();
        // Flags are cleared before the send and the chosen one is set afterwards, so exactly one
        // avatar ends up marked selected.
        avtars[SelectedAvtarNum].selected = true;
        ProfileImage.sprite = SelectedAvtar.icon;
    }

    private void SetAvtar()
    {
        GameDataManager.instance.SendPlayerImageData(SelectedAvtar);
        FindObjectOfType<ProfileCanvas>().SetPlayerProfile(SelectedAvtar.icon);
    }

    private void MatchAvtar()
    {
        foreach (Avtar avtar in avtars)
        {
            avtar.owned = false;
            avtar.selected = false;
        }

        foreach (Avtar v in avtars)
        {
            foreach (string owned in GameDataManager.instance.DataHolder.data.owned_avatars)
            {
                if (owned == v.id)
                {
                    v.owned = true;
                }
            }

            // The saved img_url holds an avatar id, and the avatar with that id is marked
            // selected. If none matches, SetImage leaves SelectedAvtar at its previous value.
            if (GameDataManager.instance.DataHolder.data.img_url == v.id)
            {
                v.selected = true;
            }
        }
    }
}
