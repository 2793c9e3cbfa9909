/*
 * Reads and writes the player's progress as one binary LevelSaveData file under the persistent
 * data path, and holds the loaded copy in saveData for the rest of the game. Loading returns null
 * when no file exists. It returns the manager's defaults when deserialization throws, which
 * includes any type the nested binder refuses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

public static class DataController
{
    public static string FILE_PATH = Path.Combine(Application.persistentDataPath, "save.sav");
    public static LevelSaveData saveData;

    public static void saveLevelData(LevelSaveData levelSaveData)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create truncates any existing save, so on null input the file is still
        // recreated, just with nothing written.
        FileStream file = new FileStream(FILE_PATH, FileMode.Create);

        if (levelSaveData != null)
            bf.Serialize(file, levelSaveData);
        else
            Debug.LogError("Failed saving data!");

        file.Close();
    }

    public static LevelSaveData loadSaveData()
    {
        if (File.Exists(FILE_PATH))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream f = new FileStream(FILE_PATH, FileMode.Open);

            LevelSaveData obj;
            try
            {
                obj = bf.Deserialize(f) as LevelSaveData;
            }
            catch
            {
                f.Close();
                // Reads GameManager.instance, so the manager must already be assigned when a
                // broken file is loaded.
                return GameManager.instance.defaultSaveData;
            }

            f.Close();
            return obj;

        }
        return null;
    }

    // Only the save data types may be read back from the save file.
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(LevelSaveData).FullName)
                return typeof(LevelSaveData);
            if (typeName == typeof(SaveData).FullName)
                return typeof(SaveData);
            if (typeName == typeof(SaveData[]).FullName)
                return typeof(SaveData[]);
            // A generic list's type name embeds the assembly-qualified name of its argument, so
            // only the start of the name is compared.
            if (typeName.StartsWith("System.Collections.Generic.List`1[[SaveData,", StringComparison.Ordinal))
                return typeof(List<SaveData>);

            // Throwing here aborts Deserialize, and the catch in loadSaveData then hands back the
            // defaults.
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }
}
