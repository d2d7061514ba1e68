/*
 * Checks and resets the registration form: first and last names, email, gender and handedness
 * toggles, and a dropdown whose option texts are localized on enable. CheckErrors clears old
 * markers through DisableErrors, then tests every field without stopping at the first failure, so
 * all faulty fields are highlighted at once. SetEmailError lets callers flag the email on its own.
 * SetActiveUIElements locks or unlocks the whole form.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class RegistrationScreen1 : MonoBehaviour
{
    public InputField FirstName;
    public InputField LastName;
    public InputField Telephone;
    public InputField Email;
    public Dropdown WhereFindUs;

    public Toggle Male;
    public Toggle Female;

    public Toggle LeftHandToggle;
    public Toggle RightHandToggle;

    [SerializeField]
    private GameObject _fNameError;
    [SerializeField]
    private GameObject _lNameError;
    [SerializeField]
    private GameObject _emailError;
    [SerializeField]
    private GameObject _genderError;
    [SerializeField]
    private GameObject _handsError;
    [SerializeField]
    private Text _fNameCaption;
    [SerializeField]
    private Text _fNameText;
    [SerializeField]
    private Text _lNameCaption;
    [SerializeField]
    private Text _lNameText;
    [SerializeField]
    private Text _emailCaption;
    [SerializeField]
    private Text _emailText;

    [SerializeField]
    private Button _continueBtn;

    private string[] _whereFindUsKeys;

    /// <summary>
    /// Returns true if any check failed. Each block sets error on its own, so an empty first name
    /// and no gender chosen both show their markers in one pass.
    /// </summary>
    public bool CheckErrors()
    {
        DisableErrors();
        var error = false;
        if (string.IsNullOrEmpty(FirstName.text.Trim()))
        {
            _fNameError.SetActive(true);
            _fNameError
                .GetComponentsInChildren<Image>()
                .ForEach(i => { i.color = RegistrationView.ErrorFillColor; });

            _fNameCaption.color = RegistrationView.ErrorTextColor;
            _fNameText.color = RegistrationView.ErrorTextColor;
            error = true;
        }

        if (string.IsNullOrEmpty(LastName.text.Trim()))
        {
            _lNameError.SetActive(true);
            _lNameError
                .GetComponentsInChildren<Image>()
                .ForEach(i => { i.color = RegistrationView.ErrorFillColor; });

            _lNameCaption.color = RegistrationView.ErrorTextColor;
            _lNameText.color = RegistrationView.ErrorTextColor;
            error = true;
        }

        // A blank or whitespace-only email is rejected before validation; otherwise the untrimmed
        // text goes to Validator.EmailIsValid.
        if (string.IsNullOrEmpty(Email.text.Trim()) || !Validator.EmailIsValid(Email.text))
        {
            SetEmailError(true);
            error = true;
        }

        // Gender and handedness each need at least one toggle on. These are marked only through
        // the error object and its images, because they have no caption or text fields to recolor.
        if (!Male.isOn && !Female.isOn)
        {
            _genderError.SetActive(true);
            _genderError
                .GetComponentsInChildren<Image>()
                .ForEach(i => { i.color = RegistrationView.ErrorFillColor; });
            error = true;
        }

        if (!LeftHandToggle.isOn && !RightHandToggle.isOn)
        {
            _handsError.SetActive(true);
            _handsError
                .GetComponentsInChildren<Image>()
                .ForEach(i => { i.color = RegistrationView.ErrorFillColor; });
            error = true;
        }
        return error;
    }

    /// <summary>
    /// Passing false does not clear just the email: DisableErrors resets the markers and colors of
    /// every field.
    /// </summary>
    public void SetEmailError(bool set)
    {
        if (set)
        {
            _emailCaption.color = RegistrationView.ErrorTextColor;
            _emailText.color = RegistrationView.ErrorTextColor;

            _emailError.SetActive(true);
            _emailError.GetComponentsInChildren<Image>().ForEach(i => { i.color = RegistrationView.ErrorFillColor; });
        }
        else
        {
            DisableErrors();
        }
    }

    public void ClearScreen()
    {
        DisableErrors();
        ClearInput();
    }

    public void DisableErrors()
    {
        _fNameError.SetActive(false);
        _lNameError.SetActive(false);
        _emailError.SetActive(false);
        _genderError.SetActive(false);
        _handsError.SetActive(false);
        _fNameCaption.color = RegistrationView.NormalTextColor;
        _fNameText.color = RegistrationView.NormalTextColor;
        _lNameCaption.color = RegistrationView.NormalTextColor;
        _lNameText.color = RegistrationView.NormalTextColor;
        _emailCaption.color = RegistrationView.NormalTextColor;
        _emailText.color = RegistrationView.NormalTextColor;
    }

    /// <summary>
    /// Telephone has no check in CheckErrors but is still locked or unlocked here along with every
    /// other input and the continue button.
    /// </summary>
    public void SetActiveUIElements(bool active)
    {
        _continueBtn.interactable = active;
        FirstName.interactable = active;
        LastName.interactable = active;
        Telephone.interactable = active;
        Email.interactable = active;
        WhereFindUs.interactable = active;
        Male.interactable = active;
        Female.interactable = active;
        LeftHandToggle.interactable = active;
        RightHandToggle.interactable = active;
    }

    /// <summary>
    /// Empties only the email and moves focus to it, leaving the other fields and any error markers
    /// as they are.
    /// </summary>
    public void UseDifferentEmail()
    {
        Email.text = string.Empty;
        Email.Select();
    }

    private void ClearInput()
    {
        FirstName.text = LastName.text = Telephone.text = Email.text = string.Empty;
        // Sets the dropdown back to its first option.
        WhereFindUs.value = 0;
        Male.isOn = false;
        Female.isOn = false;
        LeftHandToggle.isOn = false;
        RightHandToggle.isOn = false;
    }

    /// <summary>
    /// Translates the option texts in place, each from the key it held at the first enable.
    /// </summary>
    private void OnEnable()
    {
        _whereFindUsKeys = _whereFindUsKeys ?? WhereFindUs.options.Select(option => option.text).ToArray();
        // Loops over the stored key count, so any options beyond that count are left untouched.
        for (int i = 0; i < _whereFindUsKeys.Length; i++)
        {
            WhereFindUs.options[i].text = LocalizationManager.GetLocalizedString(_whereFindUsKeys[i]);
        }
    }
}
