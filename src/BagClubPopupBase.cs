using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The form of a bag club popup: the club name from the catalogue, a brand from the list (its last
/// option, "Other", takes the brand typed in the input) and a model. Any change asks the popup to
/// set its buttons; closing it clears the typed text.
/// </summary>
public abstract class BagClubPopupBase : MonoBehaviour
{
    private static readonly string[] Brands = { "Callaway", "Cobra", "Mizuno", "Ping", "TaylorMade", "Titleist", "Other" };

    [SerializeField] protected Dropdown _clubNameDropdown;
    [SerializeField] protected Dropdown _clubBrandDropdown;
    [SerializeField] protected InputField _clubBrandInput;
    [SerializeField] protected InputField _clubModelInput;

    private void Awake()
    {
        _clubNameDropdown.options = Club.ClubInfoList.Select(c => new Dropdown.OptionData(c.ClubName)).ToList();
        _clubBrandDropdown.options = Brands.Select(b => new Dropdown.OptionData(b)).ToList();
        _clubNameDropdown.onValueChanged.AddListener(_ => SetUiAvailable());
        _clubBrandDropdown.onValueChanged.AddListener(_ => OnInputChanged());
        _clubBrandInput.onValueChanged.AddListener(_ => SetUiAvailable());
        _clubModelInput.onValueChanged.AddListener(_ => SetUiAvailable());
        OnInputChanged();
    }

    protected virtual void OnDisable()
    {
        _clubBrandInput.text = _clubModelInput.text = string.Empty;
    }

    protected abstract void SetUiAvailable();

    /// <summary>
    /// True when no club is chosen, "Other" has no brand typed, or the logged-in user already has
    /// a club of that name, brand and model.
    /// </summary>
    protected bool CheckIfClubAvailableOrWrongInput()
    {
        bool isOtherBrand = _clubBrandDropdown.value == _clubBrandDropdown.options.Count - 1;
        if (_clubNameDropdown.value < 0 || isOtherBrand && string.IsNullOrWhiteSpace(_clubBrandInput.text))
            return true;
        string name = _clubNameDropdown.options[_clubNameDropdown.value].text;
        string brand = isOtherBrand ? _clubBrandInput.text : _clubBrandDropdown.options[_clubBrandDropdown.value].text;
        return LoginManager.IsUserLoggedIn && DatabaseManager.GetUserClubs(LoginManager.CurrentUserData.Id)
                   .Any(c => c.EqualsTo(name, brand, _clubModelInput.text));
    }

    private void OnInputChanged()
    {
        _clubBrandInput.gameObject.SetActive(_clubBrandDropdown.value == _clubBrandDropdown.options.Count - 1);
        SetUiAvailable();
    }
}
