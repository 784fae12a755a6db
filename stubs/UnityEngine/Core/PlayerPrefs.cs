// Stand-in for the Unity engine's PlayerPrefs: typed int/float/string preferences kept in playerprefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps preferences in platform storage, such as shared preferences on Android, and
        /// not in a JSON file under persistentDataPath.
        /// </summary>
        const string FileName = "playerprefs.json";
        enum Kind { Int, Float, String }

        struct Entry
        {
            public Kind Kind;
            public int I;
            public float F;
            public string S;
        }

        static readonly object Gate = new object();
        static Dictionary<string, Entry> entries;
        static string loadedDir;
        static string loadedStamp;

        public static void SetInt(string key, int value) { Set(key, new Entry { Kind = Kind.Int, I = value }); }
        public static void SetFloat(string key, float value) { Set(key, new Entry { Kind = Kind.Float, F = value }); }
        public static void SetString(string key, string value) { Set(key, new Entry { Kind = Kind.String, S = value ?? "" }); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static string GetString(string key) { return GetString(key, ""); }

        private static int GetInt(string key, int defaultValue)
        {
            Entry e;
            return TryGet(key, Kind.Int, out e) ? e.I : defaultValue;
        }

        private static float GetFloat(string key, float defaultValue)
        {
            Entry e;
            return TryGet(key, Kind.Float, out e) ? e.F : defaultValue;
        }

        internal static string GetString(string key, string defaultValue)
        {
            Entry e;
            return TryGet(key, Kind.String, out e) ? e.S : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (Gate)
            {
                Ensure();
                return key != null && entries.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (Gate)
            {
                Ensure();
                if (key != null && entries.Remove(key)) Write();
            }
        }

        static void Set(string key, Entry e)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (Gate)
            {
                Ensure();
                entries[key] = e;
                // Unity keeps changes in memory until PlayerPrefs.Save or quit. This stub rewrites
                // the whole file on every set, so each call costs a file write.
                Write();
            }
        }

        static bool TryGet(string key, Kind kind, out Entry e)
        {
            lock (Gate)
            {
                Ensure();
                if (key != null && entries.TryGetValue(key, out e) && e.Kind == kind) return true;
                e = default(Entry);
                return false;
            }
        }

        static string PathFor(string dir)
        {
            return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, FileName);
        }

        static string Stamp(string path)
        {
            if (path == null) return "";
            try
            {
                var fi = new FileInfo(path);
                return fi.Exists ? fi.LastWriteTimeUtc.Ticks + ":" + fi.Length : "-";
            }
            catch (Exception)
            {
                return "";
            }
        }

        // Reloads on first use, when persistentDataPath changes, or when the file was changed or removed by someone else.
        static void Ensure()
        {
            var dir = Application.persistentDataPath ?? "";
            var path = PathFor(dir);
            var stamp = Stamp(path);
            if (entries != null && dir == loadedDir && stamp == loadedStamp) return;
            entries = Load(path);
            loadedDir = dir;
            loadedStamp = stamp;
        }

        static Dictionary<string, Entry> Load(string path)
        {
            var result = new Dictionary<string, Entry>(StringComparer.Ordinal);
            if (path == null || !File.Exists(path)) return result;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) return result;
                    foreach (var section in doc.RootElement.EnumerateObject())
                    {
                        if (section.Value.ValueKind != JsonValueKind.Object) continue;
                        foreach (var p in section.Value.EnumerateObject())
                        {
                            var v = p.Value;
                            int i;
                            float f;
                            if (section.Name == "ints" && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out i))
                                result[p.Name] = new Entry { Kind = Kind.Int, I = i };
                            else if (section.Name == "floats" && (v.ValueKind == JsonValueKind.Number || v.ValueKind == JsonValueKind.String)
                                && float.TryParse(v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                                result[p.Name] = new Entry { Kind = Kind.Float, F = f };
                            else if (section.Name == "strings" && v.ValueKind == JsonValueKind.String)
                                result[p.Name] = new Entry { Kind = Kind.String, S = v.GetString() };
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable or corrupt file counts as empty preferences, as a fresh install would.
            }
            return result;
        }

        static void Write()
        {
            var path = PathFor(loadedDir);
            if (path == null) return;
            try
            {
                Directory.CreateDirectory(loadedDir);
                var tmp = path + ".tmp";
                using (var stream = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    w.WriteStartObject();
                    foreach (var kind in new[] { Kind.Int, Kind.Float, Kind.String })
                    {
                        w.WriteStartObject(kind == Kind.Int ? "ints" : kind == Kind.Float ? "floats" : "strings");
                        foreach (var pair in entries)
                        {
                            var e = pair.Value;
                            if (e.Kind != kind) continue;
                            if (kind == Kind.Int) w.WriteNumber(pair.Key, e.I);
                            else if (kind == Kind.String) w.WriteString(pair.Key, e.S);
                            else if (float.IsNaN(e.F) || float.IsInfinity(e.F)) w.WriteString(pair.Key, e.F.ToString("R", CultureInfo.InvariantCulture));
                            else w.WriteNumber(pair.Key, e.F);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                    w.Flush();
                    stream.Flush(true);
                }
                File.Move(tmp, path, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            loadedStamp = Stamp(path);
        }
    }
}
