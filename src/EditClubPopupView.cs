using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Логика работы окна редактирования клуба
/// </summary>
public class EditClubPopupView : BagClubPopupBase
{
    /// <summary>
    /// Кнопка сохранения редактирования
    /// </summary>
    [SerializeField]
    private Button _saveEditsButton;

    /// <summary>
    /// Кнопка удаления клуба
    /// </summary>
    [SerializeField]
    private Button _deleteClubButton;

    /// <summary>
    /// Событие сохранения изменений клуба
    /// </summary>
    public System.Action<UserClub, string, string> OnClubWasEdited;

    /// <summary>
    /// Событие нажатия кнопки удалить клуб
    /// </summary>
    public System.Action<UserClub> OnClubWasDeleted;

    /// <summary>
    /// Клюб, который в данный момент редактируется
    /// </summary>
    private UserClub _club;

    public void Show(UserClub club, UserBag bag)
    {
        _club = club;
        _clubNameDropdown.value = _clubNameDropdown.options.FindIndex(op => op.text.Equals(club.ClubName));
        var brandIndex = _clubBrandDropdown.options.FindIndex(op => op.text.Equals(club.Brand));

        // A non-empty brand missing from the list is shown as the last (custom) option, with its
        // text put into the input.
        if (brandIndex < 0 && !string.IsNullOrEmpty(club.Brand))
        {
            brandIndex = _clubBrandDropdown.options.Count - 1;
            _clubBrandInput.text = club.Brand;
        }

        _clubBrandDropdown.value = brandIndex;
        _clubModelInput.text = club.Model;
        // Deleting is allowed only when no bag entry refers to this club.
        var isClubUsed = bag.Clubs.Any(c => c.Club == club);
        _deleteClubButton.interactable = !isClubUsed;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Подписки на события
    /// </summary>
    private void OnEnable()
    {
        // The club name stays fixed while editing; only brand and model change.
        _clubNameDropdown.interactable = false;
        // Listeners added here are removed in OnDisable, so reopening the popup does not register
        // duplicates.
        _saveEditsButton.onClick.AddListener(OnSaveEditsClick);
        _deleteClubButton.onClick.AddListener(OnDeleteClubClick);
    }

    /// <summary>
    /// Отмена событий
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        _saveEditsButton.onClick.RemoveListener(OnSaveEditsClick);
        _deleteClubButton.onClick.RemoveListener(OnDeleteClubClick);
    }

    /// <summary>
    /// Событие удаления клуба
    /// </summary>
    private void OnDeleteClubClick()
    {
        OnClubWasDeleted?.Invoke(_club);
        Hide();
    }

    /// <summary>
    /// Событие сохранения редактирования
    /// </summary>
    private void OnSaveEditsClick()
    {
        // The last brand option stands for a custom brand, so its text comes from the input field
        // rather than from the option.
        var brand = _clubBrandDropdown.value != _clubBrandDropdown.options.Count - 1
            ? _clubBrandDropdown.options[_clubBrandDropdown.value].text
            : _clubBrandInput.text;

        var model = _clubModelInput.text;

        OnClubWasEdited?.Invoke(_club, brand, model);
        Hide();
    }

    /// <summary>
    /// Установка активности кнопок
    /// </summary>
    protected override void SetUiAvailable()
    {
        // Save stays disabled while the base check reports a problem.
        _saveEditsButton.interactable = !CheckIfClubAvailableOrWrongInput();
    }
}
