using JWT;
using UnityEngine;

namespace JWT
{
    /// <summary>
    ///  Handle JSON claims from the payload of the JWT
    /// </summary>
    public class DefaultJsonSerializer : IJsonSerializer
    {

        ///<inheritdoc/>
        public string Serialize(object obj)
        {
            // JsonUtility handles only public fields and [Serializable] types, and does not handle
            // dictionaries or top-level arrays.
            return JsonUtility.ToJson(obj);
        }

        ///<inheritdoc/>
        public T Deserialize<T>(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }

    }
}
