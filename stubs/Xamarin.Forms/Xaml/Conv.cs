// Stand-in replacement for Xamarin.Forms: value conversion shared by the XAML loader and the binding engine
// (the type converters of Forms: colours, thickness, grid lengths, layout options, enums, image sources, numbers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms.Xaml
{
    static class Conv
    {
        public static object To(object value, Type type)
        {
            if (TryTo(value, type, out var result, out var error)) return result;
            throw new FormatException(error);
        }

        public static bool TryTo(object value, Type type, out object result) => TryTo(value, type, out result, out _);

        static bool TryTo(object value, Type type, out object result, out string error)
        {
            error = null;
            result = value;
            if (value is IOnPlatform op) value = result = op.ValueFor(type);
            if (value == null)
            {
                result = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type == typeof(object) || type.IsInstanceOfType(value)) return true;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null) return TryTo(value, under, out result, out error);
            try
            {
                if (type == typeof(string)) { result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString(); return true; }
                if (value is string s) { result = FromString(s, type); return true; }
                if (type.IsEnum && value is IConvertible) { result = Enum.ToObject(type, value); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
                { result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture); return true; }
                var implicitOp = FindImplicit(value.GetType(), type);
                if (implicitOp != null) { result = implicitOp.Invoke(null, new[] { value }); return true; }
            }
            catch (Exception ex) { error = ex.Message; result = null; return false; }
            error = $"Cannot convert {value.GetType().Name} '{value}' to {type.Name}.";
            result = null;
            return false;
        }

        static MethodInfo FindImplicit(Type from, Type to)
            => to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
                 .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters().Length == 1
                                      && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        /// <summary>
        /// In this stub these fixed sizes apply to any double target, unlike Xamarin.Forms, where
        /// named sizes are converted only for font-size properties and give platform-dependent
        /// values.
        /// </summary>
        static readonly Dictionary<string, double> namedSizes = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            { ["Default"] = 14, ["Micro"] = 10, ["Small"] = 12, ["Medium"] = 16, ["Large"] = 22 };

        public static object FromString(string s, Type type)
        {
            var inv = CultureInfo.InvariantCulture;
            var t = s.Trim();
            if (type == typeof(string) || type == typeof(object)) return s;
            if (type == typeof(bool)) return bool.Parse(t);
            if (type.IsEnum) return Enum.Parse(type, t, true);
            if (type == typeof(double) && namedSizes.TryGetValue(t, out var size)) return size;
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(t, type, inv);
            // In this stub a colour name must match a static member of Color exactly and may not
            // carry a "Color." prefix, unlike the Xamarin.Forms colour converter, which ignores
            // case and accepts that prefix.
            if (type == typeof(Color)) return t.StartsWith("#") ? Color.FromHex(t) : StaticMember(type, t) ?? throw new FormatException($"Unknown colour '{t}'.");
            if (type == typeof(Thickness))
            {
                var p = t.Split(',').Select(x => double.Parse(x.Trim(), inv)).ToArray();
                switch (p.Length)
                {
                    case 1: return new Thickness(p[0]);
                    case 2: return new Thickness(p[0], p[1]);
                    case 4: return new Thickness(p[0], p[1], p[2], p[3]);
                    default: throw new FormatException($"'{t}' is not a Thickness.");
                }
            }
            if (type == typeof(GridLength))
            {
                if (t.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
                if (t.EndsWith("*")) return new GridLength(t.Length == 1 ? 1 : double.Parse(t.TrimEnd('*'), inv), GridUnitType.Star);
                return new GridLength(double.Parse(t, inv));
            }
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(t, inv);
            if (type == typeof(DateTime)) return DateTime.Parse(t, inv);
            var member = StaticMember(type, t);
            if (member != null) return member;
            var implicitOp = FindImplicit(typeof(string), type);
            if (implicitOp != null) return implicitOp.Invoke(null, new object[] { s });
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { t });
            throw new FormatException($"Cannot convert '{s}' to {type.Name}.");
        }

        // Named values such as Color.Red, LayoutOptions.FillAndExpand, Keyboard.Plain.
        static object StaticMember(Type type, string name)
        {
            var f = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (f != null && type.IsAssignableFrom(f.FieldType)) return f.GetValue(null);
            var p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            if (p != null && type.IsAssignableFrom(p.PropertyType)) return p.GetValue(null);
            return null;
        }
    }
}
