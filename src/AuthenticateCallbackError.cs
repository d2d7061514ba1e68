/// <summary>
/// Holds an authentication failure's error code and message, which only the constructor assigns.
/// </summary>
public class AuthenticateCallbackError
{
    public AuthErrorCode ErrorCode { get; private set; }
    public string ErrorMessage { get; private set; }
    public AuthenticateCallbackError(AuthErrorCode errorCode, string errorMessage)
    {
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
    }
}
