using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's levels, as the editor would hold them. Each map is a small text grid, one character
/// a map colour; its last line is map row 0 and its top line the far side.
/// </summary>
public static class Levels
{
    // '.' is empty ground (a clear pixel). Each curve joins the two sides that it shows, M is the
    // main station and R, G, B and Y are the stations of each train colour.
    public const string Curves = "┘└┌┐";
    public static readonly Dictionary<char, Color> Legend = new Dictionary<char, Color>
    {
        ['┘'] = new Color(0.2f, 0.2f, 0.2f), ['└'] = new Color(0.4f, 0.4f, 0.4f),
        ['┌'] = new Color(0.6f, 0.6f, 0.6f), ['┐'] = new Color(0.8f, 0.8f, 0.8f),
        ['M'] = new Color(1, 1, 1), ['R'] = new Color(1, 0, 0), ['G'] = new Color(0, 1, 0),
        ['B'] = new Color(0, 0, 1), ['Y'] = new Color(1, 1, 0),
    };

    public static List<Level> All() => new List<Level>
    {
        Make(0, new[] { 3, 2, 1 }, new[] { ".R.", "M┐.", "..." }, Train(3, TrainType.Normal, TrainColor.Red)),
        Make(1, new[] { 3, 2, 1 }, new[] { ".R.", "M┐.", ".B." }, Train(3, TrainType.Fast, TrainColor.Blue), Train(4, TrainType.Slow, TrainColor.Red)),
        Make(2, new[] { 3, 2, 1 }, new[] { ".B...", "M┐┌┐.", ".└┘└Y" }, Train(3, TrainType.Slow, TrainColor.Yellow), Train(5, TrainType.Fast, TrainColor.Blue)),
        Make(3, new[] { 2, 1, 0 }, new[] { ".G.", "M┘.", "..." }, Train(3, TrainType.Normal, TrainColor.Green)),
        Make(4, new[] { 3, 2, 1 }, new[] { "..Y", ".└┘", "M┘." }, Train(3, TrainType.Normal, TrainColor.Yellow)),
        Make(5, new[] { 3, 2, 1 }, new[] { ".G.", "M┐.", ".Y." }, Train(3, TrainType.Fast, TrainColor.Yellow), Train(4, TrainType.Normal, TrainColor.Green)),
    };

    static Level Make(int index, int[] switchCount, string[] rows, params TrainData[] trains)
    {
        var map = new Texture2D(rows[0].Length, rows.Length);
        for (int y = 0; y < map.height; y++)
            for (int x = 0; x < map.width; x++)
                map.SetPixel(x, y, Legend.GetValueOrDefault(rows[map.height - 1 - y][x]));
        return new Level
        {
            name = "Level " + (index + 1),
            levelIndex = index,
            levelMap = map,
            // As the editor sets it from the map.
            levelSize = new Vector2(map.width, map.height),
            cameraPosition = new Vector3(map.width * 2.5f, 40, map.height * 2.5f),
            cameraRotation = new Vector3(90, 0, 0),
            switchCount = switchCount.ToList(),
            trainData = trains.ToList(),
        };
    }

    static TrainData Train(float spawnDelay, TrainType type, TrainColor color) =>
        new TrainData { spawnDelay = spawnDelay, trainType = type, trainColor = color, spawnDirection = Vector3.right };
}
