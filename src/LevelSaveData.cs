/*
 * Serializable container for per-level progress, written whole by DataController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelSaveData
{
    [SerializeField]
    public List<SaveData> saveData = new List<SaveData>();
}
