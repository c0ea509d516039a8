// Stand-in replacement for the Parse .NET SDK 1.x: the small value and attribute types
// (ParseClassNameAttribute, ParseFieldNameAttribute, ParseFile, ParseGeoPoint, ParseException).
using System;

namespace Parse
{
    /// <summary>Names the Parse class a ParseObject subclass stands for; found by reflection.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className) { ClassName = className; }
        public string ClassName { get; }
    }

    /// <summary>Names the Parse field a property of a ParseObject subclass is stored in.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; }
    }

    /// <summary>A file stored on the server; the app only reads its Url.</summary>
    public class ParseFile
    {
        internal ParseFile(string name, Uri url) { Name = name; Url = url; }
        internal string Name { get; }
        public Uri Url { get; }
    }

    /// <summary>A latitude/longitude pair (wire form {"__type":"GeoPoint"}).</summary>
    public struct ParseGeoPoint
    {
        public ParseGeoPoint(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    /// <summary>An error the server answered with ({"code":n,"error":"..."}), or "not found" from GetAsync/FirstAsync.</summary>
    public sealed class ParseException : Exception
    {
        public ParseException(int code, string message) : base(message) { Code = code; }
        public int Code { get; }
        internal const int ObjectNotFound = 101;
        internal const int InvalidSessionToken = 209;
    }
}
