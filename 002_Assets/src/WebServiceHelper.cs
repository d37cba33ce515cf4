using System;
using System.Text;
using _GarvoVoLibs;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using Assets._GarvoVoLibs.Net;
using BestHTTP;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using Promises;
using UnityEngine;

/// <summary>
/// The client's calls of the web API. A command goes as JSON (the client's JsonHelper settings)
/// in the body of an HTTP request (POST unless told otherwise) to BaseUrl + "api/" + the command's
/// type name, e.g. "api/UploadLogApiCommand"; an authorized call carries the player's access token
/// as "Authorization: Bearer". The answer is read as ApiReplyWrapper&lt;TReply&gt; ({"Reply":
/// ..., "ErrorVNext": null}); an HTTP error, an unreadable answer or an ErrorVNext rejects the
/// promise with a wrapper whose ErrorVNext says why. A validation error (HTTP 400/422, or an
/// ErrorVNext with HTTP success) counts as done when the caller asks to ignore it. BaseUrl is
/// ParameterHolder.BaseUrl unless set here; BaseUrlContent (pictures and other files) is
/// BaseUrl + "content/" unless set here.
/// </summary>
public class WebServiceHelper : zfMonoBehaviourSingleton<WebServiceHelper>
{
    public const string ApiPath = "api/";

    [Tooltip("Address of the web API; empty: ParameterHolder.BaseUrl.")]
    [SerializeField] private string baseUrl;

    [Tooltip("Address of the downloadable content; empty: BaseUrl + \"content/\".")]
    [SerializeField] private string baseUrlContent;

    [Tooltip("Seconds a call may take.")]
    public float TimeoutSeconds = 60f;

    public string BaseUrl
    {
        get
        {
            if (!string.IsNullOrEmpty(baseUrl))
                return WithSlash(baseUrl);
            var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
            return parameters != null ? WithSlash(parameters.BaseUrl) : string.Empty;
        }
        set { baseUrl = value; }
    }

    public string BaseUrlContent
    {
        get { return !string.IsNullOrEmpty(baseUrlContent) ? WithSlash(baseUrlContent) : BaseUrl + "content/"; }
        set { baseUrlContent = value; }
    }

    /// <summary>
    /// Calls the web API with the command; authorized: with the player's access token (a call
    /// without a valid token fails).
    /// </summary>
    public Promise<ApiReplyWrapper<TReply>> ApiCall<TReply, TCommand>(TCommand command, bool authorized, string method = "POST", bool ignorevalidationerror = false)
    {
        if (!authorized)
            return Send<TReply, TCommand>(BaseUrl, command, null, method, ignorevalidationerror, TimeoutSeconds);

        var def = new Deferred<ApiReplyWrapper<TReply>>();
        var identity = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance;
        if (identity == null)
        {
            def.Reject(new ApiReplyWrapper<TReply> { ErrorVNext = "Not signed in" });
            return def.Promise();
        }

        Action<string> call = token =>
            Send<TReply, TCommand>(BaseUrl, command, token, method, ignorevalidationerror, TimeoutSeconds)
                .Done(wrapper => def.Resolve(wrapper))
                .Fail(wrapper => def.Reject(wrapper));

        if (identity.CheckCurrentBearerTokenValid())
            call(identity.CurrentTokenInfo.AccessToken);
        else
            identity.AccessToken()
                .Done(token => call(token))
                .Fail(error => def.Reject(new ApiReplyWrapper<TReply> { ErrorVNext = "Not signed in: " + error }));
        return def.Promise();
    }

    /// <summary>
    /// Sends the command to baseUrl + "api/" + its type name (bearerToken null: without
    /// authorization) and reads the answer.
    /// </summary>
    public static Promise<ApiReplyWrapper<TReply>> Send<TReply, TCommand>(string baseUrl, TCommand command, string bearerToken, string method, bool ignoreValidationError, float timeoutSeconds)
    {
        var def = new Deferred<ApiReplyWrapper<TReply>>();
        Uri uri;
        if (!Uri.TryCreate(WithSlash(baseUrl) + ApiPath + typeof(TCommand).Name, UriKind.Absolute, out uri))
        {
            def.Reject(new ApiReplyWrapper<TReply> { ErrorVNext = "No web API address (BaseUrl: '" + baseUrl + "')" });
            return def.Promise();
        }

        HTTPMethods httpMethod;
        if (string.IsNullOrEmpty(method) || !Enum.TryParse(method, true, out httpMethod))
            httpMethod = HTTPMethods.Post;

        var json = JsonHelper.Serialize(command);
        Db.LogSignalToServer(httpMethod + " " + uri + ": " + json);

        var request = new HTTPRequest(uri, httpMethod, (req, response) =>
        {
            if (req.State != HTTPRequestStates.Finished || response == null)
            {
                var reason = req.Exception != null ? req.Exception.Message : req.State.ToString();
                Db.LogError("Web API " + uri + " not reached: " + reason);
                def.Reject(new ApiReplyWrapper<TReply> { ErrorVNext = "Network error: " + reason });
                return;
            }

            var text = response.DataAsText;
            Db.LogSignalFromServer(response.StatusCode + " " + uri + ": " + text);
            ApiReplyWrapper<TReply> wrapper = null;
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    wrapper = JsonHelper.Deserialize<ApiReplyWrapper<TReply>>(text);
                }
                catch (Exception)
                {
                    wrapper = null;
                }
            }

            bool validationError = response.StatusCode == 400 || response.StatusCode == 422 ||
                                   (response.IsSuccess && wrapper != null && !string.IsNullOrEmpty(wrapper.ErrorVNext));
            if (response.IsSuccess && wrapper != null && string.IsNullOrEmpty(wrapper.ErrorVNext))
            {
                def.Resolve(wrapper);
                return;
            }

            if (wrapper == null)
                wrapper = new ApiReplyWrapper<TReply>();
            if (string.IsNullOrEmpty(wrapper.ErrorVNext))
                wrapper.ErrorVNext = response.IsSuccess ? "Unreadable answer" : response.StatusCode + " " + response.Message + (string.IsNullOrEmpty(text) ? string.Empty : ": " + text);

            if (validationError && ignoreValidationError)
            {
                Db.LogWarning("Web API " + uri + ": validation error ignored: " + wrapper.ErrorVNext);
                def.Resolve(wrapper);
                return;
            }
            Db.LogError("Web API " + uri + " failed: " + wrapper.ErrorVNext);
            def.Reject(wrapper);
        });
        request.RawData = Encoding.UTF8.GetBytes(json);
        request.SetHeader("Content-Type", "application/json; charset=utf-8");
        request.SetHeader("Accept", "application/json");
        if (!string.IsNullOrEmpty(bearerToken))
            request.SetHeader("Authorization", "Bearer " + bearerToken);
        if (timeoutSeconds > 0)
            request.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
        request.Send();
        return def.Promise();
    }

    private static string WithSlash(string url)
    {
        if (string.IsNullOrEmpty(url))
            return string.Empty;
        return url.EndsWith("/") ? url : url + "/";
    }
}
