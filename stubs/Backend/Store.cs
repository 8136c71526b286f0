// Stand-in for the ZenvoNo REST back end (replacement, in-memory): rows per entity, filtered with Dynamic LINQ
using System.Globalization;
using System.Linq.Dynamic.Core;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed class Store
{
    internal static readonly JsonSerializerSettings Json = new() { DateParseHandling = DateParseHandling.None };
    static readonly Regex IsoDate = new(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}(:\d{2}(\.\d+)?)?(Z|[+-]\d{2}:\d{2})?$");
    sealed class Table { public string Key; public int Next = 1; public readonly SortedDictionary<int, JObject> Rows = new(); }
    readonly Dictionary<string, Table> tables = new(StringComparer.OrdinalIgnoreCase);
    readonly object gate = new();

    /// <summary>Loads the seed; "{today}", "{today+1}", "{today-1}" … in it become that date (yyyy-MM-dd); "{today-1m}", "{today-1y}" count months, years.</summary>
    public Store(string seedJson)
    {
        seedJson = Regex.Replace(seedJson, @"\{today(?:([+-]\d+)([my]?))?\}", m =>
        {
            int n = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0;
            var day = m.Groups[2].Value == "y" ? DateTime.Today.AddYears(n) : m.Groups[2].Value == "m" ? DateTime.Today.AddMonths(n) : DateTime.Today.AddDays(n);
            return day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        });
        foreach (var p in JsonConvert.DeserializeObject<JObject>(seedJson, Json).Properties())
        {
            tables[p.Name] = new Table();
            foreach (JObject row in p.Value) Put(p.Name, row, true);
        }
    }

    public IReadOnlyList<string> Entities { get { lock (gate) return tables.Keys.ToList(); } }
    public bool Has(string entity) { lock (gate) return tables.ContainsKey(entity); }
    public string KeyOf(string entity) { lock (gate) return tables.GetValueOrDefault(entity)?.Key; }

    /// <summary>All rows (copies) in key order; empty for an unknown entity.</summary>
    public List<JObject> Rows(string entity)
    {
        lock (gate) return tables.TryGetValue(entity, out var t) ? t.Rows.Values.Select(r => (JObject)r.DeepClone()).ToList() : [];
    }

    public JObject Get(string entity, int id)
    {
        lock (gate) return tables.TryGetValue(entity, out var t) && t.Rows.TryGetValue(id, out var r) ? (JObject)r.DeepClone() : null;
    }

    /// <summary>Stores a copy of the row under the next key (written into the row) and returns it.</summary>
    public JObject Add(string entity, JObject row) => Put(entity, row, false);

    /// <summary>Replaces the row with the same key; null when there is none.</summary>
    public JObject Update(string entity, JObject row)
    {
        lock (gate)
        {
            if (!tables.TryGetValue(entity, out var t) || KeyValue(t, entity, row) is not int id || !t.Rows.ContainsKey(id)) return null;
            t.Rows[id] = (JObject)row.DeepClone();
            return row;
        }
    }

    public bool Delete(string entity, int id) { lock (gate) return tables.TryGetValue(entity, out var t) && t.Rows.Remove(id); }

    /// <summary>Rows (copies, key order) for which the Dynamic LINQ predicate holds; all rows when it is blank.</summary>
    public List<JObject> Where(string entity, string expression) => Filter(Rows(entity), expression);

    /// <summary>The rows for which the Dynamic LINQ predicate holds; all rows when it is blank.</summary>
    public static List<JObject> Filter(List<JObject> rows, string expression)
    {
        if (string.IsNullOrWhiteSpace(expression) || rows.Count == 0) return rows;
        var type = RowType(rows);
        var index = type.GetProperty("__i");
        var items = Array.CreateInstance(type, rows.Count);
        for (int i = 0; i < rows.Count; i++)
        {
            var o = rows[i].ToObject(type);
            index.SetValue(o, i);
            items.SetValue(o, i);
        }
        return items.AsQueryable().Where(expression).Cast<object>().ToList().Select(o => rows[(int)index.GetValue(o)]).ToList();
    }

    JObject Put(string entity, JObject row, bool keepKey)
    {
        lock (gate)
        {
            if (!tables.TryGetValue(entity, out var t)) tables[entity] = t = new Table();
            int id = KeyValue(t, entity, row) is int k && keepKey ? k : t.Next;
            row[t.Key ??= entity + "Id"] = id;
            t.Next = Math.Max(t.Next, id + 1);
            t.Rows[id] = (JObject)row.DeepClone();
            return row;
        }
    }

    static int? KeyValue(Table t, string entity, JObject row)
    {
        t.Key ??= row.Properties().FirstOrDefault(p => p.Name.Equals(entity + "Id", StringComparison.OrdinalIgnoreCase))?.Name;
        return t.Key != null && row[t.Key] is JValue { Type: JTokenType.Integer } v ? (int)v : null;
    }

    static Type RowType(List<JObject> rows)
    {
        var props = new List<DynamicProperty> { new("__i", typeof(int)) };
        foreach (var name in rows.SelectMany(r => r.Properties()).Select(p => p.Name).Distinct())
        {
            var values = rows.Select(r => r[name]).Where(v => v != null).ToList();
            var kinds = values.Where(v => v.Type != JTokenType.Null).Select(v => v.Type).Distinct().ToList();
            if (kinds.Any(k => k is JTokenType.Object or JTokenType.Array)) continue;
            Type type =
                kinds.Count == 0 ? typeof(string) :
                kinds.All(k => k == JTokenType.Boolean) ? typeof(bool) :
                kinds.All(k => k == JTokenType.Integer) ? (values.All(v => v.Type == JTokenType.Null || (long)v is >= int.MinValue and <= int.MaxValue) ? typeof(int) : typeof(long)) :
                kinds.All(k => k is JTokenType.Integer or JTokenType.Float) ? typeof(double) :
                kinds.All(k => k == JTokenType.String) && values.All(v => v.Type == JTokenType.Null || IsoDate.IsMatch((string)v)) ? typeof(DateTime) :
                typeof(string);
            if (type.IsValueType && values.Any(v => v.Type == JTokenType.Null)) type = typeof(Nullable<>).MakeGenericType(type);
            props.Add(new DynamicProperty(name, type));
        }
        return DynamicClassFactory.CreateType(props);
    }
}
