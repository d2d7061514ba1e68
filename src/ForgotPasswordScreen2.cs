/*
 * Exposes one Text label, PasswordSentLabel, for other code to set.
 */
using UnityEngine.UI;

public class ForgotPasswordScreen2 : UnityEngine.MonoBehaviour
{
    public Text PasswordSentLabel;
}
