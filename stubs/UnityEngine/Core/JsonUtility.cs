// Stand-in for the Unity engine's JsonUtility: real JSON (de)serialisation of serialisable fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Serialises public and [SerializeField] instance fields of plain serialisable types to JSON
    /// text and reads them back through System.Text.Json, caching per-type field lists and
    /// converting loosely between JSON value kinds on read.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<Type, Meta> Cache = new Dictionary<Type, Meta>();
        static readonly JsonDocumentOptions ParseOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 512 };

        enum Kind { None, Bool, Integer, Float, Double, String, Enum, Object, List, Array }

        sealed class Meta
        {
            public Type Type;
            public Kind Kind;
            public TypeCode Code;
            public Meta Element;
            public bool Serializable;
            public bool UnityObject;
            public bool HasDefaultCtor;
            public object ValueDefault;
            public volatile Member[] Members;
            public Dictionary<string, List<Member>> ByName;
        }

        sealed class Member
        {
            public FieldInfo Field;
            public Meta Meta;
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        /// <summary>
        /// Private here, unlike Unity's public ToJson(object, bool), so pretty printing cannot be
        /// requested from outside this class.
        /// </summary>
        private static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var m = GetMeta(obj.GetType());
            if (m.Kind != Kind.Object) return "{}";
            var sb = new StringBuilder(256);
            WriteObject(sb, m, obj, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (json == null) throw new ArgumentException("JSON must not be null.", "json");
            if (json.Length == 0) return default(T);
            return (T)FromJson(json, typeof(T));
        }

        /// <summary>
        /// Private here, whereas Unity exposes FromJson(string, Type) publicly.
        /// </summary>
        private static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (json == null) throw new ArgumentException("JSON must not be null.", "json");
            if (json.Length == 0) return null;
            var m = GetMeta(type);
            if (m.Kind != Kind.Object || m.UnityObject)
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'. Only plain classes and structures are supported.");
            using (var doc = Parse(json))
            {
                var obj = New(m);
                ReadObject(doc.RootElement, m, obj);
                return obj;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            if (json == null) throw new ArgumentException("JSON must not be null.", "json");
            if (json.Length == 0) return;
            var m = GetMeta(objectToOverwrite.GetType());
            if (m.Kind != Kind.Object)
                throw new ArgumentException("Cannot overwrite an object of type '" + m.Type.Name + "' from JSON. Only plain classes and structures are supported.");
            using (var doc = Parse(json))
                ReadObject(doc.RootElement, m, objectToOverwrite);
        }

        static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json.Length > 0 && json[0] == '\uFEFF' ? json.Substring(1) : json, ParseOptions);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        // ---- type metadata ----

        static Meta GetMeta(Type t)
        {
            lock (Cache)
            {
                Meta m;
                if (!Cache.TryGetValue(t, out m))
                {
                    m = Classify(t);
                    Cache[t] = m;
                }
                return m;
            }
        }

        static Meta Classify(Type t)
        {
            var m = new Meta { Type = t };
            if (t.IsValueType && !t.ContainsGenericParameters && !t.IsByRefLike) m.ValueDefault = Activator.CreateInstance(t);
            if (t.IsEnum)
            {
                m.Kind = Kind.Enum;
                m.Code = Type.GetTypeCode(t);
                return m;
            }
            m.Code = Type.GetTypeCode(t);
            switch (m.Code)
            {
                case TypeCode.Boolean: m.Kind = Kind.Bool; return m;
                case TypeCode.Char: case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                    m.Kind = Kind.Integer; return m;
                case TypeCode.Single: m.Kind = Kind.Float; return m;
                case TypeCode.Double: m.Kind = Kind.Double; return m;
                case TypeCode.String: m.Kind = Kind.String; return m;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (t.IsArray && !t.IsSZArray) return m;
                var e = GetMeta(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]);
                if (!FieldTypeOk(e) || e.Kind == Kind.List || e.Kind == Kind.Array) return m;
                m.Element = e;
                m.Kind = t.IsArray ? Kind.Array : Kind.List;
                return m;
            }
            var ns = t.Namespace ?? "";
            if (t.IsPrimitive || t.IsPointer || t.IsByRefLike || t.IsByRef || t.IsInterface || t.IsAbstract || t.ContainsGenericParameters
                || typeof(Delegate).IsAssignableFrom(t) || ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
                return m;
            m.Kind = Kind.Object;
            for (var b = t; b != null; b = b.BaseType)
                if (b.FullName == "UnityEngine.Object") m.UnityObject = true;
            m.Serializable = !m.UnityObject && (t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && ns == "UnityEngine"));
            m.HasDefaultCtor = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return m;
        }

        static bool FieldTypeOk(Meta m)
        {
            return m.Kind != Kind.None && (m.Kind != Kind.Object || m.Serializable || m.UnityObject);
        }

        static bool IsEngineBase(Type t)
        {
            if (t == typeof(object) || t == typeof(ValueType)) return true;
            if (t.Namespace != "UnityEngine") return false;
            var n = t.Name;
            return n == "Object" || n == "Component" || n == "Behaviour" || n == "MonoBehaviour" || n == "ScriptableObject";
        }

        static Member[] Members(Meta m)
        {
            var members = m.Members;
            if (members != null) return members;
            lock (Cache)
            {
                if (m.Members != null) return m.Members;
                var chain = new List<Type>();
                for (var b = m.Type; b != null && !IsEngineBase(b); b = b.BaseType) chain.Insert(0, b);
                var list = new List<Member>();
                var byName = new Dictionary<string, List<Member>>(StringComparer.Ordinal);
                const FieldAttributes excluded = FieldAttributes.Static | FieldAttributes.InitOnly | FieldAttributes.Literal;
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & excluded) != 0 || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        var fm = GetMeta(f.FieldType);
                        if (!FieldTypeOk(fm)) continue;
                        var mem = new Member { Field = f, Meta = fm };
                        list.Add(mem);
                        List<Member> same;
                        if (!byName.TryGetValue(f.Name, out same)) byName[f.Name] = same = new List<Member>();
                        same.Add(mem);
                    }
                }
                m.ByName = byName;
                m.Members = list.ToArray();
                return m.Members;
            }
        }

        static object New(Meta m)
        {
            if (m.Type.IsValueType) return Activator.CreateInstance(m.Type);
            if (!m.HasDefaultCtor) return RuntimeHelpers.GetUninitializedObject(m.Type);
            try
            {
                return Activator.CreateInstance(m.Type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        // ---- writing ----

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n');
            sb.Append(' ', indent * 4);
        }

        static void WriteObject(StringBuilder sb, Meta m, object obj, bool pretty, int indent, int depth)
        {
            var members = Members(m);
            if (members.Length == 0 || depth > MaxDepth)
            {
                sb.Append("{}");
                return;
            }
            sb.Append('{');
            for (int i = 0; i < members.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, members[i].Field.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, members[i].Meta, members[i].Field.GetValue(obj), pretty, indent + 1, depth + 1);
            }
            NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, Meta m, object v, bool pretty, int indent, int depth)
        {
            switch (m.Kind)
            {
                case Kind.Bool:
                    sb.Append((bool)v ? "true" : "false");
                    break;
                case Kind.Integer:
                    if (v is char) sb.Append(((int)(char)v).ToString(Inv));
                    else sb.Append(((IFormattable)v).ToString(null, Inv));
                    break;
                case Kind.Enum:
                    sb.Append(((Enum)v).ToString("D"));
                    break;
                case Kind.Float:
                    WriteReal(sb, (float)v, ((float)v).ToString("R", Inv));
                    break;
                case Kind.Double:
                    WriteReal(sb, (double)v, ((double)v).ToString("R", Inv));
                    break;
                case Kind.String:
                    WriteString(sb, (string)v ?? "");
                    break;
                case Kind.Object:
                    if (m.UnityObject)
                        sb.Append("{\"instanceID\":").Append(v == null ? 0 : ((Object)v).GetInstanceID()).Append('}');
                    else
                        WriteObject(sb, m, v ?? New(m), pretty, indent, depth);
                    break;
                case Kind.List:
                case Kind.Array:
                    var list = v as IList;
                    if (list == null || list.Count == 0)
                    {
                        sb.Append("[]");
                        break;
                    }
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, m.Element, list[i], pretty, indent + 1, depth + 1);
                    }
                    NewLine(sb, pretty, indent);
                    sb.Append(']');
                    break;
            }
        }

        static void WriteReal(StringBuilder sb, double d, string text)
        {
            if (double.IsNaN(d) || double.IsInfinity(d)) WriteString(sb, text);
            else sb.Append(text);
        }

        /// <summary>Writes s as a quoted JSON string; SimpleJSON writes its strings through it too.</summary>
        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20 || c == '\u2028' || c == '\u2029') sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading ----

        static void ReadObject(JsonElement e, Meta m, object target)
        {
            Members(m);
            foreach (var p in e.EnumerateObject())
            {
                List<Member> same;
                if (!m.ByName.TryGetValue(p.Name, out same)) continue;
                foreach (var mem in same)
                {
                    object v;
                    var current = mem.Meta.Kind == Kind.Object ? mem.Field.GetValue(target) : null;
                    if (TryRead(p.Value, mem.Meta, current, out v)) mem.Field.SetValue(target, v);
                }
            }
        }

        static bool TryRead(JsonElement e, Meta m, object current, out object v)
        {
            v = null;
            double d;
            switch (m.Kind)
            {
                case Kind.Bool:
                    bool b;
                    if (!TryBool(e, out b)) return false;
                    v = b;
                    return true;
                case Kind.Integer:
                    return TryInteger(e, m.Code, out v);
                case Kind.Enum:
                    if (e.ValueKind == JsonValueKind.String && Enum.TryParse(m.Type, e.GetString().Trim(), true, out v)) return true;
                    object n;
                    if (!TryInteger(e, m.Code, out n)) return false;
                    v = Enum.ToObject(m.Type, n);
                    return true;
                case Kind.Float:
                    float f;
                    if (e.ValueKind == JsonValueKind.Number && float.TryParse(e.GetRawText(), NumberStyles.Float, Inv, out f)
                        || e.ValueKind == JsonValueKind.String && float.TryParse(e.GetString().Trim(), NumberStyles.Float | NumberStyles.AllowThousands, Inv, out f))
                    {
                        v = f;
                        return true;
                    }
                    if (!TryDouble(e, out d)) return false;
                    v = (float)d;
                    return true;
                case Kind.Double:
                    if (!TryDouble(e, out d)) return false;
                    v = d;
                    return true;
                case Kind.String:
                    switch (e.ValueKind)
                    {
                        case JsonValueKind.String: v = e.GetString(); return true;
                        case JsonValueKind.Number: v = e.GetRawText(); return true;
                        case JsonValueKind.True: v = "true"; return true;
                        case JsonValueKind.False: v = "false"; return true;
                        case JsonValueKind.Null: v = ""; return true;
                        default: return false;
                    }
                case Kind.Object:
                    if (e.ValueKind != JsonValueKind.Object || m.UnityObject) return false;
                    v = current ?? New(m);
                    ReadObject(e, m, v);
                    return true;
                case Kind.List:
                case Kind.Array:
                    if (e.ValueKind != JsonValueKind.Array && e.ValueKind != JsonValueKind.Null) return false;
                    int count = e.ValueKind == JsonValueKind.Array ? e.GetArrayLength() : 0;
                    var em = m.Element;
                    var list = m.Kind == Kind.Array ? (IList)Array.CreateInstance(em.Type, count) : (IList)Activator.CreateInstance(m.Type);
                    if (count > 0)
                    {
                        int i = 0;
                        foreach (var item in e.EnumerateArray())
                        {
                            object x;
                            if (!TryRead(item, em, null, out x))
                                x = em.Kind == Kind.String ? "" : em.Kind == Kind.Object && !em.Type.IsValueType && !em.UnityObject ? New(em) : em.ValueDefault;
                            if (m.Kind == Kind.Array) list[i++] = x;
                            else list.Add(x);
                        }
                    }
                    v = list;
                    return true;
            }
            return false;
        }

        static bool TryBool(JsonElement e, out bool b)
        {
            b = false;
            double d;
            switch (e.ValueKind)
            {
                case JsonValueKind.True: b = true; return true;
                case JsonValueKind.False: return true;
                case JsonValueKind.Number:
                case JsonValueKind.String:
                    if (e.ValueKind == JsonValueKind.String && bool.TryParse(e.GetString().Trim(), out b)) return true;
                    if (!TryDouble(e, out d)) return false;
                    b = d != 0;
                    return true;
            }
            return false;
        }

        static bool TryDouble(JsonElement e, out double d)
        {
            d = 0;
            switch (e.ValueKind)
            {
                case JsonValueKind.Number:
                    return e.TryGetDouble(out d) || double.TryParse(e.GetRawText(), NumberStyles.Float, Inv, out d);
                case JsonValueKind.String:
                    return double.TryParse(e.GetString().Trim(), NumberStyles.Float | NumberStyles.AllowThousands, Inv, out d);
                case JsonValueKind.True: d = 1; return true;
                case JsonValueKind.False: return true;
            }
            return false;
        }

        static bool TryInteger(JsonElement e, TypeCode code, out object v)
        {
            v = null;
            long l;
            ulong u;
            double d;
            switch (e.ValueKind)
            {
                case JsonValueKind.Number:
                    if (e.TryGetInt64(out l)) { v = FromLong(l, code); return true; }
                    if (e.TryGetUInt64(out u)) { v = FromULong(u, code); return true; }
                    break;
                case JsonValueKind.String:
                    var s = e.GetString().Trim();
                    if (long.TryParse(s, NumberStyles.Integer, Inv, out l)) { v = FromLong(l, code); return true; }
                    if (ulong.TryParse(s, NumberStyles.Integer, Inv, out u)) { v = FromULong(u, code); return true; }
                    break;
                case JsonValueKind.True: v = FromLong(1, code); return true;
                case JsonValueKind.False: v = FromLong(0, code); return true;
                default: return false;
            }
            if (!TryDouble(e, out d) || double.IsNaN(d)) return false;
            d = Math.Truncate(d);
            if (d >= 18446744073709551615.0) v = FromULong(ulong.MaxValue, code);
            else if (d >= 9223372036854775807.0) v = FromULong((ulong)d, code);
            else if (d <= -9223372036854775808.0) v = FromLong(long.MinValue, code);
            else v = FromLong((long)d, code);
            return true;
        }

        static object FromULong(ulong u, TypeCode code)
        {
            if (u <= long.MaxValue) return FromLong((long)u, code);
            return code == TypeCode.UInt64 ? (object)u : FromLong(long.MaxValue, code);
        }

        static object FromLong(long l, TypeCode code)
        {
            switch (code)
            {
                case TypeCode.SByte: return (sbyte)Math.Max(sbyte.MinValue, Math.Min(sbyte.MaxValue, l));
                case TypeCode.Byte: return (byte)Math.Max(byte.MinValue, Math.Min(byte.MaxValue, l));
                case TypeCode.Int16: return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, l));
                case TypeCode.UInt16: return (ushort)Math.Max(ushort.MinValue, Math.Min(ushort.MaxValue, l));
                case TypeCode.Char: return (char)Math.Max(char.MinValue, Math.Min(char.MaxValue, l));
                case TypeCode.Int32: return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, l));
                case TypeCode.UInt32: return (uint)Math.Max(uint.MinValue, Math.Min(uint.MaxValue, l));
                case TypeCode.UInt64: return (ulong)Math.Max(0L, l);
                default: return l;
            }
        }
    }
}
