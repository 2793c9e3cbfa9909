/*
 * Progress for one level: its index, whether it is locked, and the stars earned.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveData
{
    public int levelIndex;
    public bool locked = true;
    public int stars;

    public SaveData(int levelIndex, bool locked, int stars)
    {
        this.levelIndex = levelIndex;
        this.locked = locked;
        this.stars = stars;
    }
}
