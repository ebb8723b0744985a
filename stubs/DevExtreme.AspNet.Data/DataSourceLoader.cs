// Stand-in for the DevExtreme.AspNet.Data library, which NuGet does not serve here. It holds only
// the members the program calls: the load options, their parser, DataSourceLoader.Load and its
// result. Load really filters, sorts, skips, takes and counts the rows it is given.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace DevExtreme.AspNet.Data
{
    public class SortingInfo
    {
        public string Selector { get; set; }
        public bool Desc { get; set; }
    }

    public class DataSourceLoadOptionsBase
    {
        public bool RequireTotalCount { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
        public SortingInfo[] Sort { get; set; }
        public IList Filter { get; set; }
        public string[] PrimaryKey { get; set; }
    }

    public class LoadResult
    {
        public IEnumerable data { get; set; }
        public int totalCount { get; set; } = -1;
    }

    public static class DataSourceLoadOptionsParser
    {
        /// <summary>
        /// Reads only requireTotalCount, skip, take, sort and filter; the library's parser also
        /// reads keys such as group, totalSummary and select, which this stub ignores.
        /// </summary>
        public static void Parse(DataSourceLoadOptionsBase options, Func<string, string> valueSource)
        {
            if (bool.TryParse(valueSource("requireTotalCount"), out var total)) options.RequireTotalCount = total;
            if (int.TryParse(valueSource("skip"), out var skip)) options.Skip = skip;
            if (int.TryParse(valueSource("take"), out var take)) options.Take = take;
            var sort = valueSource("sort");
            if (!string.IsNullOrEmpty(sort))
                options.Sort = JsonSerializer.Deserialize<SortingInfo[]>(sort, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var filter = valueSource("filter");
            if (!string.IsNullOrEmpty(filter))
                options.Filter = (IList)ToObject(JsonDocument.Parse(filter).RootElement);
        }

        static object ToObject(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Array => e.EnumerateArray().Select(ToObject).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.GetDecimal(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null
        };
    }

    public static class DataSourceLoader
    {
        public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options)
        {
            IEnumerable<T> rows = source;
            if (options.Filter != null && options.Filter.Count > 0)
                rows = rows.Where(r => Matches(r, options.Filter));
            var sorts = (options.Sort ?? Array.Empty<SortingInfo>()).ToList();
            if (sorts.Count == 0 && options.PrimaryKey != null && source is not IOrderedEnumerable<T>)
                sorts.AddRange(options.PrimaryKey.Select(k => new SortingInfo { Selector = k }));
            IOrderedEnumerable<T> ordered = null;
            foreach (var s in sorts)
            {
                Func<T, object> key = r => Value(r, s.Selector);
                ordered = ordered == null
                    ? (s.Desc ? rows.OrderByDescending(key) : rows.OrderBy(key))
                    : (s.Desc ? ordered.ThenByDescending(key) : ordered.ThenBy(key));
                rows = ordered;
            }
            var list = rows.ToList();
            var page = list.Skip(options.Skip);
            if (options.Take > 0) page = page.Take(options.Take);
            return new LoadResult { data = page.ToList(), totalCount = options.RequireTotalCount ? list.Count : -1 };
        }

        static object Value(object row, string selector)
        {
            var prop = row.GetType().GetProperty(selector, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return prop?.GetValue(row);
        }

        static bool Matches(object row, IList filter)
        {
            if (filter.Count > 0 && filter[0] is string op0 && op0 == "!")
                return !Matches(row, (IList)filter[1]);
            if (filter.Count > 0 && filter[0] is IList)
            {
                bool result = Matches(row, (IList)filter[0]);
                for (int i = 1; i + 1 < filter.Count; i += 2)
                {
                    bool next = Matches(row, (IList)filter[i + 1]);
                    result = (filter[i] as string) == "or" ? result || next : result && next;
                }
                return result;
            }
            var field = Value(row, (string)filter[0]);
            var op = filter.Count == 2 ? "=" : (string)filter[1];
            var value = filter[filter.Count - 1];
            string a = Convert.ToString(field, CultureInfo.InvariantCulture) ?? "", b = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            int cmp;
            if (IsNumber(field) && decimal.TryParse(b, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
                cmp = Convert.ToDecimal(field).CompareTo(number);
            else if (field is DateTime date && DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.None, out var other))
                cmp = date.CompareTo(other);
            else
                cmp = string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            return op switch
            {
                "=" => value == null ? field == null : cmp == 0,
                "<>" => value == null ? field != null : cmp != 0,
                ">" => cmp > 0,
                ">=" => cmp >= 0,
                "<" => cmp < 0,
                "<=" => cmp <= 0,
                "contains" => a.Contains(b, StringComparison.OrdinalIgnoreCase),
                "notcontains" => !a.Contains(b, StringComparison.OrdinalIgnoreCase),
                "startswith" => a.StartsWith(b, StringComparison.OrdinalIgnoreCase),
                "endswith" => a.EndsWith(b, StringComparison.OrdinalIgnoreCase),
                _ => throw new ArgumentException($"Unknown filter operation '{op}'")
            };
        }

        static bool IsNumber(object o) => o is int or long or short or decimal or double or float;
    }
}
