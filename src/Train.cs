/*
 * Drives one train across the tile grid: each physics step moves it toward nextTile and looks up
 * the tile under it, and when it sits exactly on its target tile it picks the following tile in
 * its current direction. Changing currentTile runs onEnterTile, which raises a crash if the track
 * does not line up with the travel direction, or a wrong-station event if the station's material
 * differs from the train's. Crash, wrong-station and pause events stop movement through the alive
 * flag, and ContinueGame sets it back. A train that reaches its matching station adds one to the
 * score and deactivates itself.
 */
using System;
using CustomEvents;
using UnityEngine;
using EventType = CustomEvents.EventType;

public class Train : MonoBehaviour
{
    public float speed = 5f;

    public Vector3 direction;
    public Tile _currentTile;

    public Tile currentTile
    {
        get
        {
            return _currentTile;
        }
        set
        {
            // The check makes onEnterTile run once per tile change, not on every physics step
            // spent on the same tile.
            if (_currentTile != value)
            {
                _currentTile = value;
                onEnterTile();
            }
        }
    }

    public Tile nextTile;

    private Rigidbody rigid;
    private bool alive, enterStation;
    private Material material;

    void Start()
    {
        alive = true;
        enterStation = false;
        rigid = GetComponent<Rigidbody>();
        // Starting with nextTile as the tile under the spawn point means that, once the train
        // stands on that tile's position, FixedUpdate picks its real next tile.
        nextTile = LevelManager.getTileFromPosition(transform.position, false);
        updateRotation();
    }

    void OnEnable()
    {
        EventManager.registerEventListener(EventType.OnTrainCrashEvent, disableTrain);
        EventManager.registerEventListener(EventType.OnEnterWrongStationEvent, disableTrain);

        EventManager.registerEventListener(EventType.PauseGame, disableTrain);
        EventManager.registerEventListener(EventType.ContinueGame, enableTrain);
    }

    void OnDisable()
    {
        EventManager.unregisterEventListener(EventType.OnTrainCrashEvent, disableTrain);
        EventManager.unregisterEventListener(EventType.OnEnterWrongStationEvent, disableTrain);

        EventManager.unregisterEventListener(EventType.PauseGame, disableTrain);
        EventManager.unregisterEventListener(EventType.ContinueGame, enableTrain);
    }

    void disableTrain()
    {
        alive = false;
    }

    void enableTrain()
    {
        alive = true;
    }
    void updateRotation()
    {
        // Only the four axis directions set a yaw; any other direction leaves the rotation as it
        // was.
        if (direction == Vector3.right)
        {
            transform.rotation = Quaternion.Euler(0, 90, 0);
        }
        else if (direction == Vector3.back)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else if (direction == Vector3.left)
        {
            transform.rotation = Quaternion.Euler(0, 270, 0);
        }
        else if (direction == Vector3.forward)
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    private void FixedUpdate()
    {
        if (alive)
        {
            if (nextTile != null)
            {
                // MoveTowards never overshoots and returns the target exactly once it is within
                // one step, which lets the exact equality check below succeed.
                var position = Vector3.MoveTowards(transform.position, nextTile.position, speed * Time.deltaTime);
                rigid.MovePosition(position);
            }

            currentTile = LevelManager.getTileFromPosition(transform.position, false);

            // Equals compares components exactly; nextTile matching currentTile means the train
            // has arrived at its target rather than just crossed into a new tile.
            if (transform.position.Equals(currentTile.position) && nextTile.position == currentTile.position)
            {
                if (!enterStation)
                {
                    nextTile = LevelManager.getNextTile(currentTile, direction);
                    // generate event when train try to go out of the rail
                    if (nextTile == null)
                    {
                        EventManager.triggerEvent(EventType.OnTrainCrashEvent);
                        return;
                    }
                    else
                    {
                        // For a next tile at (2,0,0) from (0,0,0) this gives (1,0,0), which
                        // updateRotation turns into a 90 degree yaw.
                        direction = (nextTile.position - currentTile.position).normalized;
                        updateRotation();
                    }
                }
                else
                {
                    alive = false;
                    GameManager.Score++;
                    // Deactivating the object also runs OnDisable, which unregisters this train's
                    // event listeners.
                    this.GetComponent<Train>().enabled = false;
                    this.gameObject.SetActive(false);
                }
            }
        }
    }

    private void onEnterTile()
    {
        if (currentTile.type == TileType.Track)
        {
            // The track must line up with the track child's right or its negative forward,
            // otherwise the train crashes.
            if (currentTile.track.transform.GetChild(0).right != direction && -currentTile.track.transform.GetChild(0).forward != direction)
            {
                EventManager.triggerEvent(EventType.OnTrainCrashEvent);
            }

        }
        else if (currentTile.type == TileType.Station)
        {
            // The station accepts the train only when its Cube uses the same material reference
            // that applyMaterial stored.
            if (currentTile.track.transform.Find("Cube").GetComponent<MeshRenderer>().sharedMaterial == material)
            {
                enterStation = true;
            }
            else
            {
                EventManager.triggerEvent(EventType.OnEnterWrongStationEvent);
            }

        }
    }

    public void applyMaterial(Material material)
    {
        foreach (MeshRenderer mesh in this.gameObject.GetComponentsInChildren<MeshRenderer>())
        {
            mesh.sharedMaterial = material;
        }
        this.material = material;
    }

    void OnCollisionEnter(Collision other)
    {
        // Trains touching on the main station tile are allowed; anywhere else a collision counts
        // as a crash.
        if (other.gameObject.CompareTag("Train") && currentTile.type != TileType.MainStation)
        {
            EventManager.triggerEvent(EventType.OnTrainCrashEvent);
        }
    }
}
