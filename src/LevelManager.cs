/*
 * Builds the current level in the scene and runs its trains. On StartLevel it copies the level's
 * map and scale, hands the level to GameManager, and rebuilds every tile from the map's pixels. It
 * then starts a coroutine that spawns the trains in order. A crash or wrong station stops that
 * coroutine, and completion passes the star count to the level selector. Pause and continue only
 * toggle a flag the spawn loop waits on. The static helpers forward tile queries to the current
 * level, so they need instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CustomEvents;
using EventType = CustomEvents.EventType;

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;
    [Header("Level")]
    public Level level;
    public List<Level> levels = new List<Level>();

    [Header("SpawnData")]
    public Transform levelParent;
    public Transform trainParent;

    [Header("Materials")]
    public Material trackNormal;
    public Material trackInteractable;

    [Header("Object Data")]
    public ObjectData[] objectData;

    [Header("Train Data")]
    public TrainTypes trainTypes;

    public EnumToMaterial trainMaterials;


    private Texture2D map;
    private float scale;

    private Coroutine spawnTrainsCoroutine;

    private bool paused = false;


    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        EventManager.registerEventListener(EventType.OnTrainCrashEvent, OnTrainCrashEvent);
        // A wrong station stops spawning the same way a crash does; trains already spawned are
        // left alone here.
        EventManager.registerEventListener(EventType.OnEnterWrongStationEvent, OnTrainCrashEvent);
        EventManager.registerEventListener(EventType.OnCompleteLevelEvent, OnCompleteLevelEvent);
        EventManager.registerEventListener(EventType.StartLevel, StartLevel);
        EventManager.registerEventListener(EventType.PauseGame, onPauseGame);

        EventManager.registerEventListener(EventType.ContinueGame, onContinueGame);
    }

    private void OnDisable()
    {
        EventManager.unregisterEventListener(EventType.OnTrainCrashEvent, OnTrainCrashEvent);
        EventManager.unregisterEventListener(EventType.OnEnterWrongStationEvent, OnTrainCrashEvent);
        EventManager.unregisterEventListener(EventType.OnCompleteLevelEvent, OnCompleteLevelEvent);
        EventManager.unregisterEventListener(EventType.StartLevel, StartLevel);
        EventManager.unregisterEventListener(EventType.PauseGame, onPauseGame);

        EventManager.unregisterEventListener(EventType.ContinueGame, onContinueGame);
    }

    private void onPauseGame()
    {
        paused = true;
    }

    private void onContinueGame()
    {
        paused = false;
    }

    private void OnTrainCrashEvent()
    {
        if (spawnTrainsCoroutine != null)
            StopCoroutine(spawnTrainsCoroutine);
    }

    private void OnCompleteLevelEvent()
    {
        // Stars are computed from the switches used: the budget less the lever counter.
        LevelSelector.instance.completeLevel(level.levelIndex, level.getStarCount(level.switchCount[0] - GameManager.LeverUseCount));
    }

    private void StartLevel()
    {
        map = level.levelMap;
        scale = level.scale;
        paused = false;
        // Setting GameManager.Level also resets the lever counter to the level's budget.
        GameManager.Level = level;
        trainMaterials.OnValidate();
        trainTypes.OnValidate();

        generateLevel();
        // width / 2 is integer division: a 9-pixel-wide map with scale 5 puts the camera at x = 4
        // * 5 = 20.
        Camera.main.transform.position = new Vector3(map.width / 2 * scale, 40, -43);

        // Stopping the old loop first keeps a restart from running two spawn loops at once.
        if (spawnTrainsCoroutine != null)
            StopCoroutine(spawnTrainsCoroutine);

        spawnTrainsCoroutine = StartCoroutine(spawnTrains());
    }

    private IEnumerator spawnTrains()
    {
        foreach (TrainData train in level.trainData)
        {
            // The delay counts from the previous spawn; pausing does not stop this wait, only the
            // check after it.
            yield return new WaitForSeconds(train.spawnDelay);
            while (paused)
            {
                yield return null;
            }
            // Every train appears at the level's spawn point with its prefab's rotation.
            GameObject trainObject = Instantiate(trainTypes.getValue(train.trainType), level.spawnPoint, trainTypes.getValue(train.trainType).transform.rotation, trainParent);
            trainObject.name = train.trainColor + " " + train.trainType + " Train";
            trainObject.GetComponent<Train>().direction = train.spawnDirection;
            trainObject.GetComponent<Train>().applyMaterial(trainMaterials.GetMaterial(train.trainColor));
            // Fast trains move at 7, Normal trains at 5 and every other type at 3.
            trainObject.GetComponent<Train>().speed = (train.trainType == TrainType.Fast) ? 7 : ((train.trainType == TrainType.Normal) ? 5 : 3);
            trainObject.tag = "Train";
        }
    }

    private void generateLevel()
    {

        // Clean up tracks and train if they still exist.
        foreach (Transform child in levelParent)
            Destroy(child.gameObject);

        foreach (Transform train in trainParent)
            Destroy(train.gameObject);


        for (int x = 0; x < map.width; x++)
        {
            for (int y = 0; y < map.height; y++)
            {
                generateTile(x, y);
            }
        }

        // Runs only after all tiles exist, because neighbor counts need the whole grid.
        foreach (var tile in level.tiles)
        {
            if (tile.type == TileType.Track)
            {
                // A track with more than two open neighbors is a junction: it moves to layer 9 and
                // gets the interactable material.
                if (level.getAdjacentTiles(tile).Count > 2)
                {
                    tile.track.layer = 9;
                    tile.track.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial = trackInteractable;
                }

                // Every track tile gets an Interactable and its neighbor list, whether it is a
                // junction or not.
                tile.track.AddComponent<Interactable>();
                tile.track.GetComponent<Interactable>().adjacentTiles = level.getAdjacentTiles(tile);

            }
            else if (tile.type == TileType.Station)
            {
                tile.track.transform.rotation = level.getStationRotation(tile);

            }
        }
    }


    private void generateTile(int x, int y)
    {
        Color pixelColor = map.GetPixel(x, y);
        // A fully transparent pixel becomes an empty tile with no object.
        if (pixelColor.a == 0)
        {
            Tile tile = new Tile(x, y, new Vector3(x * scale, 0, y * scale), TileType.Empty, null);
            level.addTile(x, y, tile);
            return;
        }

        // Each ObjectData whose color equals the pixel spawns its prefab; if none match, that cell
        // of the tiles array is left as it was.
        foreach (ObjectData data in objectData)
        {
            if (data.color == pixelColor)
            {
                Vector3 position = new Vector3(x * scale, 0, y * scale);
                GameObject o = Instantiate(data.prefab, position, data.prefab.transform.rotation, levelParent);
                o.transform.position = position;

                Tile tile = new Tile(x, y, position, data.tileType, o);

                level.addTile(x, y, tile);
                o.name = "[" + tile.x + ", " + tile.y + "] " + tile.type;

            }
        }
    }

    public static Tile getTileFromPosition(Vector3 position, bool fromCenter = false)
    {
        return instance.level.getTileFromPosition(position, fromCenter);
    }

    public static Tile getNextTile(Tile currentTile, Vector3 direction)
    {
        return instance.level.getNextTile(currentTile, direction);
    }
    public static bool isValid(Tile currentTile, Vector3 direction)
    {
        return instance.level.isValid(currentTile, direction);
    }
}
