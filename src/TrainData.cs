using System;
using UnityEngine;

[Serializable]
public class TrainData
{
    [Header("Train Settings")]
    [Tooltip("Spawndelay after the previous train")]
    public float spawnDelay;
    // The type of the Train
    public TrainType trainType;
    // The color of the Train
    public TrainColor trainColor;
    // The direction the train needs to spawn
    public Vector3 spawnDirection;

#if UNITY_EDITOR  
    private void OnValidate()
    {
        Debug.Log(trainColor + " " + trainType + " train");
    }
#endif
}
