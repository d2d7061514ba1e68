using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A club in the club selection panel: shows the club and reports it when clicked.
/// </summary>
public class ClubButton : MonoBehaviour
{
    [SerializeField] private Button _button;
    [SerializeField] private ClubSelectionButton _clubView;

    public Action<ClubInfo> OnClick;
    public ClubInfo ClubInfo { get; private set; }

    public bool Interactable
    {
        get { return _button.interactable; }
        set { _button.interactable = value; }
    }

    private void Awake()
    {
        _button.onClick.AddListener(() => OnClick?.Invoke(ClubInfo));
    }

    public void Init(ClubInfo clubInfo)
    {
        ClubInfo = clubInfo;
        _clubView.SetClub(clubInfo);
    }

    public void Deinit()
    {
        ClubInfo = default(ClubInfo);
        _clubView.SetClub(Club.UndefinedClubInfo);
    }
}
