/*
 * Defines serializable lookup tables and the small types shared by the track grid. Each lookup
 * keeps a list for inspector editing and a private dictionary for queries. TrainTypes and
 * EnumToMaterial rebuild that dictionary from the list in OnValidate, so queries only see entries
 * copied by the last call. Tile records one grid cell's coordinates, world position, kind and
 * track object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrainTypes {
    public List<Value> values = new List<Value> ();
    /// <summary>
    /// Unity does not serialize Dictionary, so this stays empty until OnValidate fills it.
    /// </summary>
    Dictionary<TrainType, GameObject> dictionary = new Dictionary<TrainType, GameObject> ();
    public void OnValidate () {
        // Clearing first lets repeated calls rebuild without old keys colliding, but two list
        // entries with the same trainType still make Add throw.
        dictionary.Clear ();
        foreach (Value v in values) {
            dictionary.Add (v.trainType, v.material);
        }
    }

    /// <summary>
    /// Returns null for any type without an entry, including before OnValidate has run.
    /// </summary>
    public GameObject getValue (TrainType trainType) {
        if (dictionary.ContainsKey (trainType)) {
            return dictionary[trainType];
        }
        return null;
    }

    [System.Serializable]
    public struct Value {
        public TrainType trainType;
        public GameObject material;
    }
}

[System.Serializable]
public class EnumToValue<T, U> {
    public List<DataValue> data = new List<DataValue> ();
    Dictionary<T, U> dictionary = new Dictionary<T, U> ();

    public U getValue (T key) {
        if (dictionary.ContainsKey (key)) {
            return dictionary[key];
        }
        // A missing key yields default(U), e.g. null for reference types or 0 for int.
        return default (U);
    }

    [System.Serializable]
    public struct DataValue {
        public T key;
        public U value;

    }
}

[System.Serializable]
public class EnumToMaterial {
    public List<Value> values = new List<Value> ();
    Dictionary<TrainColor, Material> dictionary = new Dictionary<TrainColor, Material> ();

    public void OnValidate () {
        // This follows the same rebuild as TrainTypes, so a repeated trainColor makes Add throw.
        dictionary.Clear ();
        foreach (Value v in values) {
            dictionary.Add (v.trainColor, v.material);
        }
    }

    public Material GetMaterial (TrainColor trainColor) {
        if (dictionary.ContainsKey (trainColor)) {
            return dictionary[trainColor];
        }
        return null;
    }

    [System.Serializable]
    public struct Value {
        public TrainColor trainColor;
        public Material material;

    }
}

[System.Serializable]
public class Tile {
    public int x, y;
    public TileType type;
    public Vector3 position;
    public GameObject track = null;

    public Tile (int _x, int _y, Vector3 _position, TileType _type, GameObject _track) {
        this.x = _x;
        this.y = _y;
        this.position = _position;
        this.type = _type;
        this.track = _track;
    }


    public bool isWalkable () {
        // Every kind except Empty counts, e.g. Switch, Station and MainStation all return true.
        return this.type != TileType.Empty;
    }
}

public enum Direction {
    North,
    East,
    South,
    West
}

public enum Difficulty { Easy, Medium, Hard }

public enum TrainColor { Red, Green, Blue, Yellow }

public enum TileType {
    Switch,
    Track,
    Station,
    MainStation,
    Empty
}

public enum TrainType {
    Fast,
    Normal,
    Slow
}
