/*
 * Holds the game settings in one shared instance that Load fills from a JSON file and Save writes
 * back. Load keeps the path even when the file is missing, so a later Save with no argument
 * creates the file with the current values.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class GameConfig
{
    public string language = "en";      // 使用言語
    public float soundVolume = 1.0f;    // SE音量
    public float musicVolume = 1.0f;    // BGM音量
    public int maxProps = 64;           // １ステージあたりのProps最大数
    public int maxRagdolls = 8;         // 1ステージあたりのラグドール最大数
    
    private GameConfig() { }
    
    private static GameConfig _instance = new GameConfig();
    public static GameConfig instance => _instance;

    private string defaultFilepath = string.Empty;

    /// <summary>
    /// 読み込み.
    /// </summary>
    public void Load(string filepath)
    {
        defaultFilepath = filepath;
        if (File.Exists(filepath))
        {
            var json = File.ReadAllText(filepath);
            // Only fields present in the JSON are overwritten; the rest keep their defaults.
            JsonUtility.FromJsonOverwrite(json, this);
        }
    }

    /// <summary>
    /// 書き出し.
    /// </summary>
    public void Save()
    {
        // Does nothing until Load or Save(path) has set a path.
        if (defaultFilepath != string.Empty)
            Save(defaultFilepath);
    }

    /// <summary>
    /// 書き出し.
    /// </summary>
    public void Save(string filepath)
    {
        defaultFilepath = filepath;
        var json = JsonUtility.ToJson(this, true); // 第2引数：true の場合、整形されたJSON形式になります。
        File.WriteAllText(filepath, json);         // ファイル保存
    }
}
