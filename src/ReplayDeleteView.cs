/*
 * Wires the replay button to ask the game manager for a replay, skipped when no instance exists,
 * and shows or hides the replay and delete buttons independently.
 */
using DalviRelWrapper;
using UnityEngine;
using UnityEngine.UI;

public class ReplayDeleteView : MonoBehaviour
{

    [SerializeField] private Button _replayShotButton;
    [SerializeField] private Button _deleteShotButton;



    void Start()
    {
        _replayShotButton.onClick.AddListener(() =>
            CGameManager.instance?.RequestShotReplay()
        );
    }

    public void SetButtonsVisiblity(bool showReplayButton, bool showDeleteButton)
    {
        _replayShotButton.gameObject.SetActive(showReplayButton);
        _deleteShotButton.gameObject.SetActive(showDeleteButton);
    }
}
