using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user's clubs, each with its average carry and total from the stored shots. A tapped club
/// opens the edit dialog; what the dialog saves or deletes goes to the stored club, marked dirty,
/// and the equipment sync takes it to the server.
/// </summary>
public class ClubBagView : MonoBehaviour
{
    [SerializeField] private ClubStatItemView _clubStatItemView;
    [SerializeField] private EditClubPopupView _editClubPopupView;
    [SerializeField] private Button _closeButton;

    private readonly List<ClubStatItemView> _items = new List<ClubStatItemView>();

    private void Awake()
    {
        _editClubPopupView.OnClubWasEdited = OnClubWasEdited;
        _editClubPopupView.OnClubWasDeleted = OnClubWasDeleted;
        _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void Show()
    {
        gameObject.SetActive(true);
        UpdateView();
    }

    /// <summary>
    /// One item a club, cloned from the template; nothing without a user logged in or a bag.
    /// </summary>
    private void UpdateView()
    {
        _items.ForEach(item => Destroy(item.gameObject));
        _items.Clear();
        if (!LoginManager.IsUserLoggedIn)
            return;

        var user = LoginManager.CurrentUserData;
        var bags = DatabaseManager.GetUserBags(user.Id);
        if (bags.Count == 0)
            return;

        foreach (var club in DatabaseManager.GetUserClubs(user.Id))
        {
            var item = Instantiate(_clubStatItemView, _clubStatItemView.transform.parent);
            var avg = AvgShotsData.Get(DatabaseManager.GetUserClubShotsAsFlightData(user.Id, club.Id));
            item.Init(club, avg.carryAvg, avg.carryAvg + avg.rollAvg);
            item.GetComponent<Button>().onClick.AddListener(() => _editClubPopupView.Show(club, bags[0]));
            item.gameObject.SetActive(true);
            _items.Add(item);
        }
    }

    private void OnClubWasEdited(UserClub club, string brand, string model)
    {
        club.Brand = brand;
        club.Model = model;
        StoreAndSync(club);
    }

    private void OnClubWasDeleted(UserClub club)
    {
        club.IsDeleted = true;
        StoreAndSync(club);
    }

    private void StoreAndSync(UserClub club)
    {
        club.LastModified = DateTime.Now;
        club.IsDirty = true;
        DatabaseManager.Update(club);
        EquipmentSyncManager.StartSyncEquipment();
        UpdateView();
    }
}
