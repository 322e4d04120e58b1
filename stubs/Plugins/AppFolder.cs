// Not a package: the app's Personal folder (resolved at each call: the device sets HOME per data folder) and the
// JSON files the settings/preferences stand-ins keep there, read at each call so a later process sees what an earlier wrote.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    internal static class AppFolder
    {
        static readonly object gate = new object();

        public static string Path(params string[] parts) =>
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create),
                System.IO.Path.Combine(parts));

        static JObject Load(string file) => File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();

        static void Save(string file, JObject values)
        {
            File.WriteAllText(file + ".tmp", values.ToString());
            File.Move(file + ".tmp", file, true);
        }

        public static bool TryGet<T>(string fileName, string key, out T value)
        {
            lock (gate)
            {
                var token = Load(Path(fileName))[key];
                value = token == null ? default : token.ToObject<T>();
                return token != null;
            }
        }

        /// <summary>A null value removes the key (as Android's SharedPreferences do).</summary>
        public static void Set(string fileName, string key, object value)
        {
            lock (gate)
            {
                var file = Path(fileName);
                var values = Load(file);
                if (value == null) values.Remove(key); else values[key] = JToken.FromObject(value);
                Save(file, values);
            }
        }
    }
}
