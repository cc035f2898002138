/*
 * Pages through weapon cards four at a time. currentIndex is the first visible card, and the
 * previous and next buttons move it by 4.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponUpgradePanel : MonoBehaviour
{
    public Button prevButton;
    public Button nextButton;
    public Image[] cardImages;
    public Button[] upgradeButtons;

    private int currentIndex = 0;

    void Start()
    {
        prevButton.onClick.AddListener(PreviousCard);
        nextButton.onClick.AddListener(NextCard);
        UpdateCardVisibility();
    }

    void PreviousCard()
    {
        if (currentIndex > 0)
        {
            currentIndex -= 4;
            UpdateCardVisibility();
        }
    }

    void NextCard()
    {
        // Moves forward only while cards remain past this page. With 10 cards the pages start at
        // 0, 4 and 8, and from 8 the check 8 < 6 fails, so the last page shows cards 8 and 9.
        if (currentIndex < cardImages.Length - 4)
        {
            currentIndex += 4;
            UpdateCardVisibility();
        }
    }

    /// <summary>
    /// Shows only the cards whose index falls in the range from currentIndex to currentIndex + 3.
    /// </summary>
    void UpdateCardVisibility()
    {
        for (int i = 0; i < cardImages.Length; i++)
        {
            cardImages[i].gameObject.SetActive(i >= currentIndex && i < currentIndex + 4);
        }
    }
}
