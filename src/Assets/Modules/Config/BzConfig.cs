/*
 * Loads a flat table of string settings once from a JSON file in Unity's persistent data folder
 * and hands out typed values from it. The shared Instance builds the table on first access. Each
 * getter looks up a key and parses it, falling back to the caller's default when the key is absent
 * or its text does not parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;

namespace Assets.Modules.Config
{
    /// <summary>
    /// Optional settings from eldavel.cfg in persistent data. A missing file, bad JSON or a
    /// non-object root leaves the table empty, so every getter returns its default.
    /// </summary>
    public class BzConfig
    {
        private static BzConfig _instance;
        private Dictionary<string, string> _params = new Dictionary<string, string>();  
        public BzConfig()
        {
            try
            {
                if (File.Exists(GetFileName()))
                {
                    string content = File.ReadAllText(GetFileName());
                    Dictionary<string, object> dict = Json.Deserialize(content) as Dictionary<string, object>;
                    // Values are stored through ToString, so a JSON true becomes "True" and a
                    // nested object keeps only its type name. A null value throws here, and the
                    // catch below keeps only the keys added before it.
                    foreach (var o in dict)
                    {
                        _params.Add(o.Key, o.Value.ToString());
                    }
                }
            }
            catch
            {
            }
        }


        public static BzConfig Instance
        {
            get
            {
                // The file is read only on this first access, so later edits to it are not seen by
                // this instance.
                if (_instance == null) _instance = new BzConfig();
                return _instance;
            }
        }

        public string GetString(string key, string defaultValue)
        {
            try
            {
                return _params[key];
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public int GetInt(string key, int defaultValue)
        {
            try
            {
                // A missing key and non-integer text both throw and yield the default; for example
                // "12" gives 12, but "1.5" gives defaultValue.
                return Int32.Parse(_params[key]);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public bool GetBool(string key, bool defaultValue)
        {
            try
            {
                // Boolean.Parse ignores case, so the "True" stored from a JSON true reads back as
                // true.
                return Boolean.Parse(_params[key]);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public float GetFloat(string key, float defaultValue)
        {
            try
            {
                return Single.Parse(_params[key]);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private string GetFileName()
        {
            return Path.Combine(Application.persistentDataPath, "eldavel.cfg");
        }
    }
}
