/*
 * Writes any object as JSON under Application.persistentDataPath with Newtonsoft.Json and reads it
 * back. Save creates missing folders first. _path is appended directly, as in "/saves/a.json".
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class SaveDataUtility
{
    public static void Save(string _path, object _data)
    {
        string file = Application.persistentDataPath + _path;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, JsonConvert.SerializeObject(_data));
    }

    // Default (null) when there is no file.
    public static T Load<T>(string _path)
    {
        string file = Application.persistentDataPath + _path;
        if (!File.Exists(file))
            return default(T);

        return JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
    }
}
