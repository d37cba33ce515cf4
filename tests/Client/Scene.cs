using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using UnityEngine;

namespace Tests.Client
{
    /// <summary>
    /// Fills the scene-wired fields of the client's components as the engine's scene would: each
    /// empty public or [SerializeField] field gets a child object with a component of the field's
    /// type (a scene singleton: the one that exists), arrays of a fixed length, empty lists,
    /// serialisable values and placeholder sprites/textures. The objects carry the components that
    /// the client's code asks of them with GetComponent (read from its source); fields that the
    /// code copies (Instantiate, TrashMan.spawn) get prefabs carrying what the code asks of the
    /// copies. Pass Wire to UnityHost.Program.Boot: it runs before the boot objects wake.
    /// </summary>
    public static class Scene
    {
        // Array lengths: one per stock type (players are up to 5); a price track's slots, the bid
        // places, the investors, the share and commodity counters and icons (with the hidden face or the tax),
        // the fee kinds; prefab arrays one per investor.
        private const int Length = 6;
        private const int Prefabs = 16;
        private static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>
        {
            { @"\.slots$", 13 }, { @"\.(blend|frame)$", 12 }, { @"\.pricing$", 8 }, { @"\.[iI]nvestors$", 16 },
            { @"^PortfolioController\..*Counter$|commodityCounter$|commodityStamps$|taxStamps$|^AddCardToStockpileHistory\.(Share|Commodity)Types$", 7 },
            { @"^PaidFeesHistory\.Fees$", 3 }
        };

        // The card prefabs carry the kind of card that their list in Prefabholder holds, and their place in it.
        private static readonly Dictionary<string, CardType> Kinds = new Dictionary<string, CardType>
        {
            { "StockCards", CardType.Stock }, { "ActionCards", CardType.Action }, { "CommodityCards", CardType.Commodity },
            { "FeeCards", CardType.Fee }, { "CramerCards", CardType.CramerAction }, { "WarrenCard", CardType.WarrenAction }
        };

        private const int MaxDepth = 4;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly Client = typeof(MessageManager).Assembly;
        private static readonly Dictionary<string, Type> Components = Client.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes())
            .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
        private static Dictionary<string, List<(string Key, string Value)>> code;
        private static readonly Dictionary<string, Type[]> asked = new Dictionary<string, Type[]>();

        public static void Wire(GameObject go)
        {
            foreach (var component in go.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.gameObject == go))
                Fill(component, false, 0);
        }

        private static void Fill(Component component, bool prefab, int depth)
        {
            var type = component.GetType();
            if (component is HistoryManager)
            {
                // The display commands look the entries' prefabs up by their component's name.
                var kinds = Client.GetTypes().Where(t => t.Name.EndsWith("History") && typeof(MonoBehaviour).IsAssignableFrom(t)).ToArray();
                type.GetField("HistoryObjectNames", Fields).SetValue(component, kinds.Select(k => k.Name).ToArray());
                type.GetField("HistoryObjects", Fields).SetValue(component, kinds.Select(k => ((Component)Make(k, k.Name, component, null, true, depth)).gameObject).ToArray());
            }
            foreach (var asks in Asked(type, ""))
                Ensure(component.gameObject, asks, prefab, depth);
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(Fields))
                {
                    if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute)))
                        continue;
                    var value = field.GetValue(component);
                    if (value == null || value is UnityEngine.Object o && !o)
                        field.SetValue(component, Make(field.FieldType, field.Name, component, field.Name, prefab || Spawned(type, field.Name), depth));
                }
            }
            foreach (var kind in component is Prefabholder ? Kinds : new Dictionary<string, CardType>())
            {
                var value = type.GetField(kind.Key, Fields).GetValue(component);
                var cards = (value as GameObject[] ?? new[] { (GameObject)value }).Select(c => c.GetComponent<CardDragController>()).ToArray();
                for (var i = 0; i < cards.Length; i++)
                {
                    // A list is indexed by its cards' own type (Prefabholder.GetCard).
                    cards[i].cardType = kind.Value;
                    cards[i].stockType = (StockType)i;
                    cards[i].CommodityType = (CommodityType)i;
                    cards[i].feeType = (FeeType)i;
                    cards[i].actionCardType = (ActionCardType)i;
                }
            }
        }

        private static object Make(Type type, string name, Component owner, string field, bool prefab, int depth, Transform parent = null)
        {
            var list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (type.IsArray || list)
            {
                var element = list ? type.GetGenericArguments()[0] : type.GetElementType();
                var length = !typeof(UnityEngine.Object).IsAssignableFrom(element) ? 0 : Spawned(owner.GetType(), field) ? Prefabs
                    : Lengths.Where(l => Regex.IsMatch(owner.GetType().Name + "." + field, l.Key)).Select(l => l.Value).DefaultIfEmpty(Length).First();
                var array = Array.CreateInstance(element, length);
                for (var i = 0; i < length; i++)
                    array.SetValue(Numbered(Make(element, name + i, owner, field, prefab, depth), i), i);
                return list ? Activator.CreateInstance(type, array) : array;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.IsClass && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type))
            {
                var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                return ctor?.Invoke(new object[ctor.GetParameters().Length]);
            }
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                return typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract ? Activator.CreateInstance(type, true) : null;
            if (IsSingleton(type))
                return typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
            if (depth >= MaxDepth || type.IsAbstract)
                return null;
            // A prefab is an asset (no messages until copied); a scene object wakes with its parent.
            var go = prefab ? Resources.Load<GameObject>(name) : new GameObject(name);
            go.SetActive(prefab);
            go.transform.SetParent(parent ?? owner.transform, false);
            var made = type == typeof(GameObject) ? null : Ensure(go, type, prefab, depth + 1);
            foreach (var asks in field == null ? new Type[0] : Asked(owner.GetType(), field))
                Ensure(go, asks, prefab, depth + 1);
            if (field != null && Uses(owner.GetType()).Any(u => u.Key == field + "/"))
                Make(typeof(GameObject), "0", owner, field + "/", prefab, depth + 1, go.transform);
            go.SetActive(true);
            return (object)made ?? go;
        }

        /// <summary>An array's i-th entry knows its place, as the scene sets it: its int ...Index and enum ...Type fields.</summary>
        private static object Numbered(object item, int i)
        {
            foreach (var field in item is Component ? item.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public) : new FieldInfo[0])
            {
                if (field.FieldType == typeof(int) && field.Name.EndsWith("Index") || field.FieldType.IsEnum && field.Name.EndsWith("Type", StringComparison.OrdinalIgnoreCase))
                    field.SetValue(item, field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, i) : i);
            }
            return item;
        }

        private static Component Ensure(GameObject go, Type type, bool prefab, int depth)
        {
            var component = go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && type.IsInstanceOfType(c));
            if (component != null)
                return component;
            component = go.AddComponent(type);
            Fill(component, prefab, depth);
            return component;
        }

        private static bool IsSingleton(Type type)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(zfMonoBehaviourSingleton<>))
                    return true;
            return false;
        }

        private static bool Spawned(Type owner, string field)
        {
            return owner.Name.Contains("Prefab") || Uses(owner).Any(u => u.Key == field + "!");
        }

        /// <summary>The components asked of the field's object ("" the class's own, "field/" its first child), and of copies of it.</summary>
        private static Type[] Asked(Type owner, string field)
        {
            var key = owner.FullName + "." + field;
            if (!asked.TryGetValue(key, out var types))
            {
                var names = Uses(owner).Where(u => u.Key == field).Select(u => u.Value).ToList();
                // A copy's prefab is named by a getter (GetStockCard for StockCards) or by the field itself.
                names.AddRange(Uses(null).Where(s => field.TrimEnd('s').EndsWith(s.Key)).Select(s => s.Value));
                asked[key] = types = names.Where(Components.ContainsKey).Select(n => Components[n]).Distinct().ToArray();
            }
            return types;
        }

        /// <summary>
        /// What the code of the class and its bases does with objects: (receiver, component asked),
        /// (field + "!", "") for a field it copies; for null, (prefab name, component asked of copies).
        /// </summary>
        private static IEnumerable<(string Key, string Value)> Uses(Type owner)
        {
            if (code == null)
            {
                code = new Dictionary<string, List<(string Key, string Value)>> { { "", new List<(string Key, string Value)>() } };
                var root = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "garvoVo.sln")))
                    root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                foreach (var file in Directory.GetFiles(Path.Combine(root, "002_Assets", "src"), "*.cs", SearchOption.AllDirectories))
                {
                    var text = File.ReadAllText(file);
                    var uses = new List<(string Key, string Value)>();
                    foreach (Match m in Regex.Matches(text, @"((?:[\w\[\]()]+\.)*)GetComponent(InChildren)?<(?:\w+\.)*(\w+)>\(\)"))
                    {
                        var receiver = Regex.Replace(Regex.Replace(m.Groups[1].Value, @"^this\.|\[\w*\]", ""), @"\.?transform\.GetChild\(0\)\.$", "/");
                        uses.Add((Regex.Replace(receiver, @"\.?(gameObject|transform)\.$", "").TrimEnd('.') + (m.Groups[2].Success ? "/" : ""), m.Groups[3].Value));
                    }
                    // A local name for a field's entry (var stamp = commodityStamps[index]) asks of the field's objects.
                    foreach (Match m in Regex.Matches(text, @"var (\w+) = (?:this\.)?(\w+)\["))
                    {
                        foreach (Match c in Regex.Matches(text, @"\b" + m.Groups[1].Value + @"(?:\.gameObject)?\.GetComponent<(?:\w+\.)*(\w+)>"))
                            uses.Add((m.Groups[2].Value, c.Groups[1].Value));
                    }
                    foreach (Match m in Regex.Matches(text, @"(\w+)(\[\w*\])?\.transform\.GetChild\(0\)"))
                        uses.Add((m.Groups[1].Value + "/", ""));
                    foreach (Match m in Regex.Matches(text, @"(?:Instantiate|spawn)\s*\(\s*(?:this\.)?(\w+)"))
                        uses.Add((m.Groups[1].Value + "!", ""));
                    foreach (Match m in Regex.Matches(text, @"(\w+) = (?:TrashMan\.spawn|Instantiate)\s*\(\s*(?:[\w.]+\.)?(?:Get)?(\w+)"))
                    {
                        foreach (Match c in Regex.Matches(text, @"\b" + m.Groups[1].Value + @"(?:\.gameObject)?\.GetComponent<(?:\w+\.)*(\w+)>"))
                            code[""].Add((m.Groups[2].Value, c.Groups[1].Value));
                    }
                    foreach (Match m in Regex.Matches(text, @"\bclass (\w+)"))
                        code[m.Groups[1].Value] = code.TryGetValue(m.Groups[1].Value, out var other) ? other.Concat(uses).ToList() : uses;
                }
            }
            if (owner == null)
                return code[""];
            var all = Enumerable.Empty<(string Key, string Value)>();
            for (var t = owner; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                all = code.TryGetValue(t.Name.Split('`')[0], out var uses) ? all.Concat(uses) : all;
            return all;
        }
    }
}
