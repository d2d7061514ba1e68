/*
 * Checks the email typed into the reset-password form and marks the field red when it is blank or
 * fails Validator.EmailIsValid. CheckErrors clears earlier error markers through DisableErrors
 * before it tests, so each check starts from the normal look. ResetScreen clears both the error
 * state and the input.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class ForgotPasswordScreen1 : MonoBehaviour
{
    private const string WrongEmailErrorText = "CreateAccount_ValidEmail";

    public InputField ResetPasswordEmail;

    [SerializeField]
    private GameObject _resetPasswordError;
    [SerializeField]
    private Text _resetPasswordCaption;
    [SerializeField]
    private Text _resetPasswordText;

    [SerializeField]
    private Text _errorLabel;

    /// <summary>
    /// Returns true when the email is rejected, so a caller should go on only when it gets false.
    /// Input made only of whitespace counts as empty because of the Trim.
    /// </summary>
    public bool CheckErrors()
    {
        DisableErrors();
        if (string.IsNullOrEmpty(ResetPasswordEmail.text.Trim()) || !Validator.EmailIsValid(ResetPasswordEmail.text))
        {
            _resetPasswordError.SetActive(true);
            _resetPasswordError
                .GetComponentsInChildren<Image>()
                .ForEach(i => { i.color = RegistrationView.ErrorFillColor; });

            _resetPasswordCaption.color = RegistrationView.ErrorTextColor;
            _resetPasswordText.color = RegistrationView.ErrorTextColor;
            ShowError(WrongEmailErrorText);

            return true;
        }
        return false;
    }

    public void ResetScreen()
    {
        DisableErrors();
        ClearInputs();
    }

    public void ShowError(string error)
    {
        _errorLabel.gameObject.SetActive(true);
        _errorLabel.SetLocalizedText(error);
    }

    private void DisableErrors()
    {
        _resetPasswordError.SetActive(false);
        _resetPasswordCaption.color = RegistrationView.NormalTextColor;
        _resetPasswordText.color = RegistrationView.NormalTextColor;
        _errorLabel.gameObject.SetActive(false);
    }

    private void ClearInputs()
    {
        ResetPasswordEmail.text = string.Empty;
    }
}
