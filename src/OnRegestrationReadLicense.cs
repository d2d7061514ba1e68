/*
 * Pages through a set of terms panels inside a toggle panel, showing one page at a time and
 * switching the next, back and accept buttons to match. currentPage indexes pages, and Reset hides
 * the current page and returns to the first. Opening, closing and accepting all go through Reset.
 * Closing clears acceptToggle and accepting sets it, so the toggle records the outcome.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnRegestrationReadLicense : MonoBehaviour
{
    public GameObject togglePanel;
    public GameObject[] pages;
    public Toggle acceptToggle;
    public GameObject nextButton;
    public GameObject backButton;
    public GameObject acceptButton;

    private int currentPage = 0;

    public void OpenTerms()
    {
        Reset();
        togglePanel.SetActive(true);
    }

    public void CloseTerms()
    {
        acceptToggle.isOn = false;
        Reset();
        togglePanel.SetActive(false);
    }

    public void AcceptTerms()
    {
        acceptToggle.isOn = true;
        Reset();
        togglePanel.SetActive(false);
    }

    /// <summary>
    /// Hides the page at the old index before going back to index 0, so a page left open on an
    /// earlier visit does not stay visible alongside page 0.
    /// </summary>
    void Reset()
    {
        nextButton.SetActive(true);
        backButton.SetActive(false);
        acceptButton.SetActive(false);
        pages[currentPage].SetActive(false);
        currentPage = 0;
        pages[currentPage].SetActive(true);
    }

    public void NextPage()
    {
        if (currentPage == 0)
            backButton.SetActive(true);

        pages[currentPage].SetActive(false);
        ++currentPage;
        pages[currentPage].SetActive(true);

        // On the last page Next gives way to Accept. With 4 pages this happens when currentPage
        // reaches 3.
        if(currentPage == pages.Length - 1)
        {
            nextButton.SetActive(false);
            acceptButton.SetActive(true);
        }
        else if (!nextButton.activeInHierarchy)
            nextButton.SetActive(true);
    }

    public void BackPage()
    {
        if(currentPage != 0)
        {
            // Leaving the last page brings Next back and hides Accept before the index moves.
            if (currentPage == pages.Length - 1)
            {
                nextButton.SetActive(true);
                acceptButton.SetActive(false);
            }

            pages[currentPage].SetActive(false);
            --currentPage;
            pages[currentPage].SetActive(true);

            if (currentPage == 0)
                backButton.SetActive(false);
            else if (!backButton.activeInHierarchy)
                backButton.SetActive(true);
        }
    }
}
