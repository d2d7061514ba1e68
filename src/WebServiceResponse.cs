/// <summary>
/// The server's reply to one request. Code 0 is success; -1 means the server could not be reached.
/// </summary>
public class WebServiceResponse
{
    public bool Success;
    public string Message;
    public int Code;
    public JSONObject Data;
}
