/*
 * Collects a postal address from text inputs and two dropdowns, checks the required fields and
 * shows or hides error visuals for each one. Start loads country and state name-to-code maps from
 * JSON resources. It then fills each dropdown with a localized placeholder at index 0 followed by
 * the map keys, and calls the change handlers once to seed the stored country and state strings.
 * CountryValueChange and StateValueChange copy the selected option text into those strings. When
 * the country is "United States", zip and state become required and interactive; for any other
 * country they are disabled and the stored state is emptied. CheckErrors first resets every error
 * visual, then flags each failing field and reports whether any failed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class RegistrationScreen2 : MonoBehaviour
{
    public InputField Address1;
    public InputField Address2;
    public InputField City;
    public Dropdown Country;
    public Dropdown State;
    public InputField Zip;

    #region Not editabe

    [SerializeField] private GameObject Address1Error;
    [SerializeField] private GameObject CityError;
    [SerializeField] private GameObject CountryError;
    [SerializeField] private GameObject StateError;
    [SerializeField] private GameObject ZipError;

    [SerializeField] private GameObject StateDisabled;
    [SerializeField] private GameObject ZipDisabled;

    [SerializeField] private Text AddressTextError;
    [SerializeField] private Text AddressCaptionError;
    [SerializeField] private Text CityTextError;
    [SerializeField] private Text CityCaptionError;
    [SerializeField] private Text CountryTextError;
    [SerializeField] private Text CountryCaptionError;
    [SerializeField] private Text StateTextError;
    [SerializeField] private Text StateCaptionError;
    [SerializeField] private Text ZipTextError;
    [SerializeField] private Text ZipCaptionError;
    [SerializeField] private Button _continueBtn;
    [SerializeField] private Button _backBtn;

    #endregion Not editabe

    #region Private members

    /// <summary>
    /// Holds the selected country label with "\r" removed; it starts empty and is set from option
    /// text by CountryValueChange.
    /// </summary>
    private string _currentCountryValue = string.Empty;
    private string _currentStateValue = string.Empty;
    /// <summary>
    /// Localized placeholder shown at option index 0 of both dropdowns; matching against it means
    /// nothing has been chosen yet.
    /// </summary>
    private string _currentTapToSelectText;
    /// <summary>
    /// Filled by ReadCountryCodes. The keys become dropdown labels in the dictionary's enumeration
    /// order; the code values are not read here.
    /// </summary>
    public Dictionary<string, string> CountryCodes;
    public Dictionary<string, string> StateCodes;

    #endregion Private members

    #region Public properties

    public string CountryValue { get { return _currentCountryValue; } }
    public string StateValue { get { return _currentStateValue; } }

    #endregion Public properties

    #region MonoBehaviour functions

    private void Start()
    {
        // Must run before the options are built, because AddRange enumerates both dictionaries; a
        // missing asset leaves an empty map rather than null.
        ReadConfigs();

        Country.options.Clear();
        _currentTapToSelectText = LocalizationManager.GetLocalizedString("CreateAccount_TapSelect");
        Country.options.Add(new Dropdown.OptionData(_currentTapToSelectText));
        // The options list is edited directly, so the caption is set by hand to show the
        // placeholder.
        Country.captionText.text = _currentTapToSelectText;
        Country.options.AddRange(CountryCodes.Keys.Select(country => new Dropdown.OptionData(country)));
        // Seeds _currentCountryValue from the current index (normally 0, the placeholder), which
        // also applies the non-US disabling of zip and state.
        CountryValueChange(Country.value);

        State.options.Clear();
        State.options.Add(new Dropdown.OptionData(_currentTapToSelectText));
        State.options.AddRange(StateCodes.Keys.Select(state => new Dropdown.OptionData(state)));
        // Selects the placeholder so the stored state below starts as the placeholder text rather
        // than a real state.
        State.value = 0;
        StateValueChange(State.value);
    }

    #endregion MonoBehaviour functions

    #region Public functions

    public bool CheckErrors()
    {
        // Clears flags from the previous run so that only the current failures are shown.
        DisableErrors();
        var hasErrors = false;
        // Trimming makes whitespace-only input count as empty; Address2 is never checked and so is
        // optional.
        if (string.IsNullOrEmpty(Address1.text.Trim()))
        {
            Address1Error.SetActive(true);
            Address1Error.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            AddressTextError.color = RegistrationView.ErrorTextColor;
            AddressCaptionError.color = RegistrationView.ErrorTextColor;
            hasErrors = true;
        }
        if (string.IsNullOrEmpty(City.text.Trim()))
        {
            CityError.SetActive(true);
            CityError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            CityTextError.color = RegistrationView.ErrorTextColor;
            CityCaptionError.color = RegistrationView.ErrorTextColor;
            hasErrors = true;
        }
        // The placeholder is still selected, so no country was picked.
        if (_currentCountryValue == _currentTapToSelectText)
        {
            _currentCountryValue = _currentCountryValue.Replace("\r", string.Empty);
            CountryError.SetActive(true);
            CountryError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            CountryTextError.color = RegistrationView.ErrorTextColor;
            CountryCaptionError.color = RegistrationView.ErrorTextColor;
            hasErrors = true;
        }
        // Exact, case-sensitive match on the stripped label. For example, a config key "United
        // States\r" is stored as "United States" and still matches.
        if (_currentCountryValue == "United States")
        {
            // Only emptiness is checked; the zip format is not validated.
            if (Zip.text.Trim() == string.Empty)
            {
                ZipError.SetActive(true);
                ZipError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
                ZipTextError.color = RegistrationView.ErrorTextColor;
                ZipCaptionError.color = RegistrationView.ErrorTextColor;
                hasErrors = true;
            }

            // Empty state is possible while no state option has been read since another country
            // reset the stored state to empty.
            if (string.IsNullOrEmpty(_currentStateValue.Trim()) || _currentStateValue == _currentTapToSelectText)
            {
                StateError.SetActive(true);
                StateError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
                StateTextError.color = RegistrationView.ErrorTextColor;
                StateCaptionError.color = RegistrationView.ErrorTextColor;
                hasErrors = true;
            }
        }
        // True if at least one field above was flagged.
        return hasErrors;
    }

    public void ClearScreen()
    {
        DisableErrors();
        ClearInput();
    }

    public void DisableErrors()
    {
        Address1Error.SetActive(false);
        CityError.SetActive(false);
        CountryError.SetActive(false);
        StateError.SetActive(false);
        ZipError.SetActive(false);

        AddressTextError.color = RegistrationView.NormalTextColor;
        AddressCaptionError.color = RegistrationView.NormalTextColor;
        CityTextError.color = RegistrationView.NormalTextColor;
        CityCaptionError.color = RegistrationView.NormalTextColor;
        CountryTextError.color = RegistrationView.NormalTextColor;
        CountryCaptionError.color = RegistrationView.NormalTextColor;
        StateTextError.color = RegistrationView.NormalTextColor;
        StateCaptionError.color = RegistrationView.NormalTextColor;
        ZipTextError.color = RegistrationView.NormalTextColor;
        ZipCaptionError.color = RegistrationView.NormalTextColor;
    }

    /// <summary>
    /// State and Zip are left alone here; CountryValueChange controls them, so passing true does
    /// not unlock them for a non-US country.
    /// </summary>
    public void SetActiveUIElements(bool active)
    {
        _continueBtn.interactable   = active;
        _backBtn.interactable       = active;
        Address1.interactable       = active;
        Address2.interactable       = active;
        City.interactable           = active;
        Country.interactable        = active;
    }

    #endregion Public functions

    #region Private functions

    private void ClearInput()
    {
        // The chained assignment blanks all four text inputs.
        Address1.text = Address2.text = City.text = Zip.text = string.Empty;
        // Index 0 is the placeholder in both dropdowns. The stored country and state strings
        // change only if the change handlers run.
        Country.value = 0;
        State.value = 0;
    }

    #region UiControl

    public void CountryValueChange(int currentValue)
    {
        // The index comes from the caller and must be valid for Country.options, or the indexer
        // throws.
        _currentCountryValue = Country.options[currentValue].text.Replace("\r", string.Empty);
        Debug.Log(Country.options[Country.value].text);
        if (_currentCountryValue.Equals("United States"))
        {
            // The state the dropdown still shows counts again.
            StateValueChange(State.value);
            ZipTextError.gameObject.SetActive(true);
            ZipCaptionError.gameObject.SetActive(true);
            StateTextError.gameObject.SetActive(true);
            // Mirrors the state label currently shown into the state error text.
            StateTextError.text = State.options[State.value].text;
            StateCaptionError.gameObject.SetActive(true);
            // Zip gets both enabled and interactable set, so that it accepts input again after a
            // non-US country turned both off.
            Zip.enabled = true;
            Zip.interactable = true;
            State.interactable = true;
        }
        else
        {
            ZipTextError.gameObject.SetActive(false);
            ZipCaptionError.gameObject.SetActive(false);
            StateTextError.gameObject.SetActive(false);
            StateCaptionError.gameObject.SetActive(false);
            Zip.enabled = false;
            // Clears the stored state so a state picked earlier does not count once the country
            // leaves the US.
            _currentStateValue = string.Empty;
            Zip.interactable = false;
            State.interactable = false;
        }
    }

    public void StateValueChange(int curValue)
    {
        // Stores the label, not the code; the code can be looked up through StateCodes by this
        // key.
        _currentStateValue = State.options[curValue].text.Replace("\r", string.Empty);
    }

    #endregion UiControl

    #region Config manager

    private void ReadConfigs()
    {
        ReadCountryCodes();
        ReadStateCodes();
    }

    private void ReadCountryCodes()
    {
        // The path is relative to a Resources folder and has no file extension.
        TextAsset textAsset = Resources.Load<TextAsset>("Configs/CountryCodes");
        if (textAsset == null)
        {
            AppLog.Log("Error. Config CountryCodes was not found!");
            CountryCodes = new Dictionary<string, string>();
            return;
        }
        JSONObject json = new JSONObject(textAsset.text, -2, false, false);
        // Keys of the parsed JSON object become the dropdown labels.
        CountryCodes = json.ToDictionary();
    }

    private void ReadStateCodes()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Configs/StateCodes");
        if (textAsset == null)
        {
            AppLog.Log("Error. Config StateCodes was not found!");
            StateCodes = new Dictionary<string, string>();
            return;
        }
        // Parsed with the same arguments as the country config.
        JSONObject json = new JSONObject(textAsset.text, -2, false, false);
        StateCodes = json.ToDictionary();
    }

    #endregion Config manager

    #endregion Private functions
}
