// Stand-in for Syncfusion Blazor (not available here): helpers shared by the stand-in components
// (reading a named field of a data item, turning values into text and back).
using System.Collections;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Syncfusion.Blazor.Internal
{
    internal static class DataField
    {
        private static readonly ConcurrentDictionary<(Type, string), MemberInfo> Members = new();

        /// <summary>True for items that are their own text and value (strings, numbers, dates).</summary>
        public static bool IsPlain(object item) =>
            item == null || item is string || item.GetType().IsPrimitive || item is decimal || item is DateTime || item is Enum;

        /// <summary>The public property or field <paramref name="name"/> of the item; null when it has none.</summary>
        public static object Get(object item, string name)
        {
            if (item == null || string.IsNullOrEmpty(name)) return null;
            MemberInfo member = Members.GetOrAdd((item.GetType(), name), key =>
                (MemberInfo)key.Item1.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? key.Item1.GetField(key.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase));
            return member switch
            {
                PropertyInfo p => p.GetValue(item),
                FieldInfo f => f.GetValue(item),
                _ => null,
            };
        }

        /// <summary>The item's value for a field mapping: the item itself when it is plain or no field is named.</summary>
        public static object ValueOf(object item, string field) =>
            IsPlain(item) || string.IsNullOrEmpty(field) ? item : Get(item, field);

        /// <summary>The item's display text for a field mapping.</summary>
        public static string TextOf(object item, string field) =>
            Text(IsPlain(item) || string.IsNullOrEmpty(field) ? item : Get(item, field) ?? item);

        public static string Text(object value) => value switch
        {
            null => null,
            string s => s,
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };

        public static bool SameValue(object a, object b) => Equals(a, b) || (a != null && b != null && Text(a) == Text(b));

        public static object ConvertTo(Type type, object value)
        {
            if (value == null) return null;
            if (type.IsInstanceOfType(value)) return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string)) return Text(value);
            if (value is string s)
            {
                if (s.Length == 0 && (!target.IsValueType || Nullable.GetUnderlyingType(type) != null)) return null;
                return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(s);
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public static T To<T>(object value)
        {
            object converted = ConvertTo(typeof(T), value);
            return converted == null ? default : (T)converted;
        }

        /// <summary>The values held in a bound value: a string or single value is one, an array or list is many.</summary>
        public static List<object> Values(object bound) => bound switch
        {
            null => new List<object>(),
            string s => new List<object> { s },
            IEnumerable e => e.Cast<object>().ToList(),
            _ => new List<object> { bound },
        };

        /// <summary>Builds a bound value of type T from the selected values (an array for array types, else the first).</summary>
        public static T FromValues<T>(IReadOnlyList<object> values)
        {
            Type type = typeof(T);
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, values.Count);
                for (int i = 0; i < values.Count; i++) array.SetValue(ConvertTo(elementType, values[i]), i);
                return (T)(object)array;
            }
            return values.Count > 0 ? To<T>(values[0]) : default;
        }
    }
}

namespace Syncfusion.Blazor.Internal
{
    using Microsoft.AspNetCore.Components;

    internal static class Handlers
    {
        /// <summary>
        /// Calls a handler that came in as an unmatched attribute (e.g. an "onchange" given with
        /// AddAttribute): an EventCallback, an EventCallback&lt;T&gt; or a delegate taking T.
        /// </summary>
        public static Task Invoke<T>(object handler, T args) => handler switch
        {
            EventCallback<T> callback => callback.InvokeAsync(args),
            EventCallback callback => callback.InvokeAsync(args),
            Func<T, Task> func => func(args),
            Action<T> action => Run(() => action(args)),
            Func<Task> func => func(),
            Action action => Run(action),
            _ => Task.CompletedTask,
        };

        private static Task Run(Action action)
        {
            action();
            return Task.CompletedTask;
        }

        /// <summary>Splits the handler named <paramref name="name"/> off unmatched attributes.</summary>
        public static (object handler, Dictionary<string, object> rest) Take(IReadOnlyDictionary<string, object> attributes, string name)
        {
            var rest = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            object handler = null;
            if (attributes != null)
            {
                foreach (var pair in attributes)
                {
                    if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase)) handler = pair.Value;
                    else rest[pair.Key] = pair.Value;
                }
            }
            return (handler, rest);
        }
    }
}
