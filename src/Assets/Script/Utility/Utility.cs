using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 기기 확인과 로컬 저장.. 키 하나가 persistentDataPath 아래 JSON 파일 하나.
/// </summary>
public static class Utility
{
    private static string FilePath(string key)
    {
        // The key is used as the file name as given, with no extension added.
        return Path.Combine(Application.persistentDataPath, key);
    }

    public static bool IsAmazonDevice
    {
        get { return SystemInfo.deviceModel.StartsWith("Amazon"); }
    }

    public static bool IsIPhoneXDevice()
    {
        return SystemInfo.deviceModel.StartsWith("iPhone10,3") || SystemInfo.deviceModel.StartsWith("iPhone10,6");
    }

    public static bool isValueStored(string key)
    {
        return File.Exists(FilePath(key));
    }

    public static T loadValue<T>(string key)
    {
        if (!isValueStored(key))
        {
            // A missing file gives default(T): null for reference types, 0 for numbers.
            return default(T);
        }
        // Invalid JSON or a failed read throws. A file holding JSON null gives null.
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath(key)));
    }

    public static bool saveValue<T>(string key, T value)
    {
        // Replaces the whole file. It always returns true; a write failure throws instead of
        // returning false.
        File.WriteAllText(FilePath(key), JsonConvert.SerializeObject(value));
        return true;
    }

    public static List<T> loadList<T>(string key)
    {
        // Never null: a missing file or a stored null both give an empty list.
        return loadValue<List<T>>(key) ?? new List<T>();
    }

    public static bool saveList<T>(string key, List<T> list)
    {
        return saveValue(key, list);
    }

    public static Dictionary<K, V> loadDictionary<K, V>(string key)
    {
        return loadValue<Dictionary<K, V>>(key) ?? new Dictionary<K, V>();
    }

    public static bool saveDictionary<K, V>(string key, Dictionary<K, V> dict)
    {
        return saveValue(key, dict);
    }

    public static void resetSavedData(string key)
    {
        // Deleting a key with no file does not throw.
        File.Delete(FilePath(key));
    }
}
