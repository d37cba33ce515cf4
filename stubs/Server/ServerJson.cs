// Stand-in for the game server's JSON layer: it reads what the client sends and writes what it answers with the
// client's own settings (JsonHelper: TypeNameHandling.Auto, so members typed by an interface or an abstract class
// carry "$type"), and takes "$type" only for the game's own types (the base library, the rules library, the client)
// and the plain collections, since the text comes from a client.
using System;
using System.Reflection;
using Assets._GarvoVoLibs.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ServerStub
{
    /// <summary>Reading and writing the hubs' and the web API's JSON.</summary>
    public static class ServerJson
    {
        private static readonly JsonSerializerSettings readSettings = CreateReadSettings();

        /// <summary>The text the client's JsonHelper would write for the object.</summary>
        public static string Write(object value)
        {
            return JsonHelper.Serialize(value);
        }

        /// <summary>Reads text a client sent; "$type" may only name the game's types.</summary>
        public static T Read<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                throw new JsonSerializationException("No content");
            return JsonConvert.DeserializeObject<T>(json, readSettings);
        }

        /// <summary>A deep copy through JSON (the server's own objects, so every type is allowed).</summary>
        public static T Clone<T>(T value)
        {
            return JsonHelper.Deserialize<T>(JsonHelper.Serialize(value));
        }

        private static JsonSerializerSettings CreateReadSettings()
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new GameTypesBinder()
            };
            settings.Converters.Add(new Newtonsoft.Json.Converters.UInt64Converter());
            return settings;
        }

        /// <summary>Binds "$type" names only to the game's assemblies, plain values and generic collections of them.</summary>
        private sealed class GameTypesBinder : DefaultSerializationBinder
        {
            private static readonly Assembly[] gameAssemblies =
            {
                typeof(garvoVo.BaseLogic.BaseModel.IAdditionalGameData).Assembly,
                typeof(garvoVo.Logic.SXP.Model.Game).Assembly,
                typeof(JsonHelper).Assembly
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!Allowed(type))
                    throw new JsonSerializationException("Type not accepted from a client: " + typeName);
                return type;
            }

            private static bool Allowed(Type type)
            {
                if (type == null)
                    return false;
                if (type.IsArray)
                    return Allowed(type.GetElementType());
                if (type.IsPrimitive || type.IsEnum && Array.IndexOf(gameAssemblies, type.Assembly) >= 0 || type == typeof(string) ||
                    type == typeof(Guid) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(decimal))
                    return true;
                if (type.IsGenericType)
                {
                    var definition = type.GetGenericTypeDefinition();
                    bool collection = definition.Namespace == "System.Collections.Generic" && definition.Assembly == typeof(object).Assembly
                                      || definition == typeof(Nullable<>);
                    if (!collection && Array.IndexOf(gameAssemblies, definition.Assembly) < 0)
                        return false;
                    foreach (var argument in type.GetGenericArguments())
                    {
                        if (!Allowed(argument))
                            return false;
                    }
                    return true;
                }
                return Array.IndexOf(gameAssemblies, type.Assembly) >= 0;
            }
        }
    }
}
