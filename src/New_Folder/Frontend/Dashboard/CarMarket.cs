/*
 * Pages through a fixed set of car cards ten at a time, showing only the current page's cards and
 * enabling each arrow button only when a page exists in that direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarMarket : MonoBehaviour
{
    public GameObject[] carCards; // Array to hold all car card GameObjects
    private int cardsPerPage = 10; // Number of cards per page
    public Button nextButton;
    public Button prevButton;
    private int currentPage;
    private int totalPages;

    private void Start()
    {
        // Rounds up so a partial page counts: 23 cards give 3 pages, and page 2 shows cards 20 to
        // 22. With no cards totalPages is 0, and both buttons stay disabled.
        totalPages = Mathf.CeilToInt((float)carCards.Length / cardsPerPage);
        UpdateCarCards();

        nextButton.onClick.AddListener(NextPage);
        prevButton.onClick.AddListener(PrevPage);
    }

    private void UpdateCarCards()
    {
        for (int i = 0; i < carCards.Length; i++)
        {
            if (i >= currentPage * cardsPerPage && i < (currentPage + 1) * cardsPerPage)
            {
                carCards[i].SetActive(true);
            }
            else
            {
                carCards[i].SetActive(false);
            }
        }

        // Update button interactability
        nextButton.interactable = currentPage < totalPages - 1;
        prevButton.interactable = currentPage > 0;
    }

    private void NextPage()
    {
        if (currentPage < totalPages - 1)
        {
            currentPage++;
            UpdateCarCards();
        }
    }

    private void PrevPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
            UpdateCarCards();
        }
    }
}
