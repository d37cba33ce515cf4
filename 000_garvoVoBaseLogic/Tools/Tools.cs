using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace garvoVo.BaseLogic.Tools
{
    /// <summary>
    /// Runs the case registered for an object's runtime type; an object of any other type is
    /// ignored.
    /// </summary>
    public class TypeSwitch
    {
        private readonly Dictionary<Type, Action<object>> cases = new Dictionary<Type, Action<object>>();

        public TypeSwitch Case<T>(Action<T> action)
        {
            cases[typeof(T)] = o => action((T)o);
            return this;
        }

        public void Switch(object o)
        {
            Action<object> action;
            if (o != null && cases.TryGetValue(o.GetType(), out action))
                action(o);
        }
    }
}

namespace garvoVo.BaseLogic.Helpers
{
    public static class EmbeddedRessourceReader
    {
        public static IEnumerable<string> ReadAllLinesFromEmbeddedRessource(string manifestName, Assembly assembly)
        {
            var stream = assembly.GetManifestResourceStream(manifestName);
            if (stream == null)
                throw new FileNotFoundException("Embedded resource not found: " + manifestName);
            var lines = new List<string>();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    lines.Add(line);
            }
            return lines;
        }
    }
}

namespace garvoVo.BaseLogic.Attributes
{
    /// <summary>
    /// Marks a type for export to the clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ExportAttribute : Attribute
    {
    }
}

namespace garvoVo.BaseLogic.MatchMaking
{
    /// <summary>
    /// A player's request to be matched into ranked games: how many games he still waits for
    /// (0: he is not in the queue).
    /// </summary>
    [Serializable]
    public class MatchMakingQueueRequest
    {
        public int RequestedGamesCount { get; set; }
    }
}
