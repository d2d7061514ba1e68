/*
 * A three-button exit dialog whose labels and click actions are supplied on each Show and removed
 * again by Hide, so Show and Hide must alternate to keep listeners from stacking.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameExitPanelView : MonoBehaviour
{
    [SerializeField]
    private Button _newGameButton;
    [SerializeField]
    private Button _repeatGameButton;
    [SerializeField]
    private Button _exitButton;

    public bool IsActive => gameObject.activeInHierarchy;

    public void Show(string newGameButtonText, string repeatGameButtonText, string exitButtonText, UnityAction newGameAction, UnityAction repeatGameAction, UnityAction exitAction)
    {
        // Each button's label is the Text on its second child.
        _newGameButton.transform.GetChild(1).GetComponent<Text>().SetLocalizedText(newGameButtonText);
        _repeatGameButton.transform.GetChild(1).GetComponent<Text>().SetLocalizedText(repeatGameButtonText);
        _exitButton.transform.GetChild(1).GetComponent<Text>().SetLocalizedText(exitButtonText);

        _newGameButton.onClick.AddListener(newGameAction);
        _repeatGameButton.onClick.AddListener(repeatGameAction);
        _exitButton.onClick.AddListener(exitAction);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// The defaults show every button; pass false to hide one.
    /// </summary>
    public void SetButtonsState(bool isNewGameActive = true, bool isRepeatGameActive = true, bool isExitGameActive = true)
    {
        _newGameButton.gameObject.SetActive(isNewGameActive);
        _repeatGameButton.gameObject.SetActive(isRepeatGameActive);
        _exitButton.gameObject.SetActive(isExitGameActive);
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        // Removing the actions here lets the next Show attach fresh ones without the old ones
        // still firing.
        _newGameButton.onClick.RemoveAllListeners();
        _repeatGameButton.onClick.RemoveAllListeners();
        _exitButton.onClick.RemoveAllListeners();
    }
}
