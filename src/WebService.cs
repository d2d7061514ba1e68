using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DalviRelWrapper;
using UnityEngine;

/// <summary>
/// Posts requests to the account server and hands each reply back on the main thread, in the frame
/// loop. The server's base URL is the setting GOLF_SERVER_URL, else the text asset ServerUrl.
/// </summary>
public static class WebService
{
    private const string ServerUrlSetting = "GOLF_SERVER_URL";
    private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    private static int _generation;

    public static STSWServerUrlMode ServerUrl
    {
        get { return STSWServerUrlMode.STSW_SERVER_URL_PRODUCTION; }
    }

    internal static string BaseUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable(ServerUrlSetting);
            if (string.IsNullOrWhiteSpace(url))
                url = Resources.Load<TextAsset>("ServerUrl")?.text;
            return url.Trim().TrimEnd('/') + "/";
        }
    }

    /// <summary>
    /// Posts the parameters form-encoded to the request's endpoint. onResponse gets the parsed reply,
    /// or Success=false and Code=-1 when the server can't be reached; logErrors logs a failure.
    /// </summary>
    public static void CallWebService(ServerRequest request, Dictionary<string, string> parameters, Action<WebServiceResponse> onResponse, bool logErrors = true)
    {
        var dispatcher = UnityMainThreadDispatcher.Instance();
        int generation = _generation;
        var form = new FormUrlEncodedContent(parameters);
        string url = BaseUrl + request;
        Task.Run(() => Post(url, form)).ContinueWith(reply => dispatcher.Enqueue(() =>
        {
            // A reply to a request made before Reset is dropped.
            if (generation != _generation)
                return;
            if (logErrors && !reply.Result.Success)
                AppLog.LogError($"{request} failed: {reply.Result.Code} {reply.Result.Message}");
            onResponse?.Invoke(reply.Result);
        }));
    }

    /// <summary>
    /// Forgets the requests still under way: their replies are not handed on.
    /// </summary>
    public static void Reset()
    {
        _generation++;
    }

    private static async Task<WebServiceResponse> Post(string url, FormUrlEncodedContent form)
    {
        try
        {
            using (var reply = await _client.PostAsync(url, form))
            {
                var json = new JSONObject(await reply.Content.ReadAsStringAsync());
                return new WebServiceResponse
                {
                    Success = json["success"] != null && json["success"].b,
                    Code = json["code"] != null ? json["code"].intgr : (int)reply.StatusCode,
                    Message = json["message"]?.str ?? reply.ReasonPhrase,
                    Data = json["data"] ?? new JSONObject()
                };
            }
        }
        catch (Exception e)
        {
            return new WebServiceResponse { Success = false, Code = -1, Message = "Communication error: " + e.Message, Data = new JSONObject() };
        }
    }
}
