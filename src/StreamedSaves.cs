/*
 * Keeps a dictionary from string keys to JSON text in memory and writes it to save.json in the
 * Saves folder under the persistent data path. Each value is serialized with full type names, so
 * Get can rebuild the stored type. The dictionary loads lazily on first access through the save
 * property. Set, Get, HasKey and DeleteKey only change memory; nothing reaches disk until Save is
 * called.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class StreamedSaves
{
    static JsonSerializerSettings jsonSettings =
        new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All
        };

    static DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "Saves"));

    static string saveName = "save";

    private static Dictionary<string, string> internalSave;

    /// <summary>
    /// Load runs only while internalSave is null; after that the cached dictionary is reused.
    /// </summary>
    static Dictionary<string, string> save { get { return internalSave ?? Load(); } }

    public static Dictionary<string, string> Load()
    {
        // check if directory already exists
        if (!directoryInfo.Exists)
            directoryInfo.Create();

        // Searches all subfolders; the first file found that deserializes to a string dictionary
        // becomes the save, and other files are ignored. If none does, an empty dictionary is
        // used.
        foreach (var file in directoryInfo.GetFiles("*.json", SearchOption.AllDirectories))
        {
            var obj = JsonConvert.DeserializeObject(File.ReadAllText(file.FullName), jsonSettings);
            
            if (obj is Dictionary<string, string>)
            {
                Debug.Log("[StreamedSaves] loaded save");
                internalSave = obj as Dictionary<string, string>;
                return internalSave;
            }
        }
        
        Debug.Log("[StreamedSaves] new save");

        internalSave = new Dictionary<string, string>();

        return internalSave;
    }

    public static void DeleteKey(string key)
    {
        if (HasKey(key))
            save.Remove(key);
    }

    public static bool HasKey(string key)
    {
        return save.ContainsKey(key);
    }

    public static void Set<T>(string key, T val)
    {
        var serializedObject = JsonConvert.SerializeObject(val, Formatting.Indented, jsonSettings);

        // Adds a new key or overwrites the stored JSON for an existing one.
        if (!save.ContainsKey(key))
        {
            save.Add(key, serializedObject);
        }
        else
        {
            save[key] = serializedObject;
        }
    }

    public static T Get<T>(string key)
    {
        if (save.ContainsKey(key))
        {
            return JsonConvert.DeserializeObject<T>(save[key], jsonSettings);
        }
        
        // A missing key gives default(T), such as null, 0 or false.
        return default(T);
    }

    public static void Save()
    {
        // check if directory already exists
        if (!directoryInfo.Exists)
            directoryInfo.Create();

        string fileName = saveName + ".json";
        
        Directory.CreateDirectory(directoryInfo.FullName);
        fileName = System.IO.Path.Combine(directoryInfo.FullName, fileName);
        File.WriteAllText(fileName, JsonConvert.SerializeObject(save, Formatting.Indented, jsonSettings));

        Debug.Log("[StreamedSaves] disk write " + Time.timeSinceLevelLoad);
    }
}
