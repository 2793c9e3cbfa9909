/*
 * Holds one level's settings and the grid of tiles built from its map. It answers grid questions
 * for the game: which tile a world position falls in, which tile a train reaches next, which
 * neighbors a tile has and how many stars a switch count earns. A tile's x and y index the array,
 * with y matching world z, and its world position is its index times scale.
 */
using System.Collections.Generic;
using UnityEngine.PostProcessing;
using UnityEngine;

[CreateAssetMenu(menuName = "Level")]
public class Level : ScriptableObject
{
    [Header("Level Data")]
    public int levelIndex;
    public Difficulty difficulty;
    [Header("Camera")]
    public Vector3 cameraPosition;
    public Vector3 cameraRotation;

    [Header("Map data")]
    public float scale = 5f;

    public Texture2D levelMap;
    public Vector2 levelSize;

    public Vector3 spawnPoint;

    [Header("Train Data")]
    public List<TrainData> trainData;

    [SerializeField]
    public Tile[,] tiles;

    /// <summary>
    /// Element 0 is the lever budget; the remaining elements are further thresholds read by
    /// getStarCount.
    /// </summary>
    public List<int> switchCount = new List<int>();

    public void addTile(int x, int y, Tile tile)
    {
        // The array is created on first use, sized to the map.
        if (tiles == null)
            tiles = new Tile[levelMap.width, levelMap.height];

        tiles[x, y] = tile;
        // A later MainStation tile overwrites an earlier spawn point.
        if (tile.type == TileType.MainStation)
            spawnPoint = tile.position;
    }

    public List<Tile> getAdjacentTiles(Tile tile)
    {
        List<Tile> adjacentTiles = new List<Tile>();

        for (int dy = -1; dy <= 1; dy++)
        {
            for (int dx = -1; dx <= 1; dx++)
            {
                // Skip if same tile
                if (dx == 0 && dy == 0 || (dx != 0 && dy != 0))
                    continue;

                int x = tile.x + dx;
                int y = tile.y + dy;

                if (x >= 0 && x < levelSize.x && y >= 0 && y < levelSize.y)
                {
                    if (tiles[x, y].type == TileType.Track || tiles[x, y].type == TileType.Empty || tiles[x, y].type == TileType.Station)
                        adjacentTiles.Add(tiles[x, y]);
                }
            }
        }

        return adjacentTiles;
    }

    public Tile getTileFromPosition(Vector3 position, bool fromCenter)
    {
        // With scale 5 and fromCenter false, x = 7 gives floor(9.5 / 5) = 1, so tile 1 covers 2.5
        // up to 7.5 around its center at 5.
        float offset = fromCenter ? 0 : scale / 2;
        int x = Mathf.FloorToInt((position.x + offset) / scale);
        int z = Mathf.FloorToInt((position.z + offset) / scale);

        if (x < 0 || x >= levelSize.x || z < 0 || z >= levelSize.y)
            return null;
        return tiles[x, z];
    }

    public Tile getNextTile(Tile currentTile, Vector3 direction)
    {
        Vector3 newDirection = direction;
        if (currentTile.type == TileType.Track)
        {
            // Directions are rounded before comparing, so small rotation errors still match; a
            // track entered from any other side yields null.
            if (direction == roundVector(currentTile.track.transform.GetChild(0).right))
                newDirection = currentTile.track.transform.GetChild(0).forward;
            else if (direction == roundVector(-currentTile.track.transform.GetChild(0).forward))
                newDirection = -currentTile.track.transform.GetChild(0).right;
            else
                return null;
        }

        // Offsets are rounded to whole tiles; a straight-through direction of (1, 0, 0) steps x by
        // one.
        int x = currentTile.x + Mathf.RoundToInt(newDirection.x);
        int z = currentTile.y + Mathf.RoundToInt(newDirection.z);

        if (x < 0 || x >= levelSize.x || z < 0 || z >= levelSize.y)
            return null;

        if (tiles[x, z].type == TileType.Empty)
            return null;


        return tiles[x, z];
    }

    public bool isValid(Tile current, Vector3 direction)
    {
        // Here the direction is truncated toward zero, not rounded.
        int x = current.x + (int)direction.x;
        int z = current.y + (int)direction.z;

        if (x >= 0 && x < levelSize.x && z >= 0 && z < levelSize.y)
            return tiles[x, z].isWalkable();

        return false;
    }

    public Quaternion getStationRotation(Tile station)
    {

        List<Tile> neighbors = getAdjacentTiles(station);
        // Only the first neighbor counts, and a station with none makes the index throw; dir
        // points from neighbor to station, so a neighbor at y - 1 gives up and 270 degrees.
        Vector2 dir = new Vector2(station.x - neighbors[0].x, station.y - neighbors[0].y);

        if (dir == Vector2.up)
            return Quaternion.Euler(0, 270, 0);
        else if (dir == Vector2.right)
            return Quaternion.Euler(0, 0, 0);
        else if (dir == Vector2.down)
            return Quaternion.Euler(0, 90, 0);
        else if (dir == Vector2.left)
            return Quaternion.Euler(0, 180, 0);

        return Quaternion.Euler(0, 0, 0);
    }

    // Returns the amount of stars you won for completing the level.
    public int getStarCount(int switchesUsed)
    {
        for (int i = 0; i < switchCount.Count; i++)
        {
            // With switchCount 5, 3, 1 and 2 switches used, 5 and 3 pass and 1 fails, so 2 is
            // returned; with 0 used, none fail and 3 is returned.
            if (switchCount[i] < switchesUsed)
            {
                return i;
            }
        }
        return 3;
    }

    // set back the array if the level map has changed
    private void OnValidate()
    {
        if (levelMap != null)
        {
            levelSize = new Vector2(levelMap.width, levelMap.height);
            // Rebuilding discards any generated tiles, so the array matches the new map size.
            tiles = new Tile[(int)levelSize.x, (int)levelSize.y];
        }
    }

    private Vector3 roundVector(Vector3 dir)
    {
        return new Vector3(Mathf.RoundToInt(dir.x), Mathf.RoundToInt(dir.y), Mathf.RoundToInt(dir.z));
    }
}
