using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pop-up naming the round and the player up next, shown until it is turned off.
/// </summary>
public class NextPlayerPopUp : MonoBehaviour
{
    public static NextPlayerPopUp instance;

    [SerializeField] private GameObject _popUp;
    [SerializeField] private Text _roundText;
    [SerializeField] private Text _playerText;

    private void Awake()
    {
        instance = this;
    }

    public void SetPlayerFade(string round, string playerName)
    {
        _roundText.text = round;
        _playerText.text = playerName;
        _popUp.SetActive(true);
    }

    public void TurnOffPopUp()
    {
        _popUp.SetActive(false);
    }
}
