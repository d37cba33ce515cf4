using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using Promises;

namespace Assets.__garvoVoVNext.Identity
{
    /// <summary>
    /// The web API calls made before anyone is signed in (e.g. registering an account): the command
    /// goes without authorization, as WebServiceHelper sends it (POST of its JSON to BaseUrl +
    /// "api/" + the command's type name), through the scene's WebServiceHelper or, without one,
    /// straight to ParameterHolder.BaseUrl.
    /// </summary>
    public static class Api
    {
        public static Promise<ApiReplyWrapper<TReply>> Call<TReply, TCommand>(TCommand command)
        {
            var helper = zfMonoBehaviourSingleton<WebServiceHelper>.Instance;
            if (helper != null)
                return helper.ApiCall<TReply, TCommand>(command, false);
            var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
            return WebServiceHelper.Send<TReply, TCommand>(parameters != null ? parameters.BaseUrl : null, command, null, "POST", false, 60f);
        }
    }
}
