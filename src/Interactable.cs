/*
 * Makes one track piece turnable and answers which way a train leaves it. A click starts a
 * coroutine that turns the child track object 90 degrees about the up axis over the given duration
 * and spends one lever from GameManager's counter. Further clicks are ignored until the turn ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Interactable : MonoBehaviour
{
    [Header("Directions")]
    public Vector3 directionX;
    public Vector3 directionZ;
    public Vector2 direction;

    [HideInInspector]
    public GameObject track;
    public List<Tile> adjacentTiles = new List<Tile>();

    private bool isRotating = false;

    private void Start()
    {
        // The first child is the piece that turns and whose axes the direction checks read.
        track = transform.GetChild(0).gameObject;
        directionX = transform.right.normalized;
        directionZ = transform.forward.normalized;
    }

    public void rotateTrack(float duration)
    {
        if (!isRotating)
            StartCoroutine(Rotate(Vector3.up, 90.0f, duration));
    }

    /// <summary>
    /// Entering along the turning piece's right leaves along its forward, and entering along its
    /// -forward leaves along its -right.
    /// Any other direction passes through unchanged.
    /// </summary>
    public Vector3 getNextDirection(Vector3 direction)
    {
        Vector3 newDirection = direction;
        if (direction == track.transform.right)
            newDirection = track.transform.forward;
        else if (direction == -track.transform.forward)
            newDirection = -track.transform.right;


        return newDirection;
    }

    public Tile getNextTile(Vector3 direction)
    {
        // The level's lookup turns the entering direction along the curve itself.
        return LevelManager.getNextTile(LevelManager.getTileFromPosition(transform.position), direction);
    }

    private IEnumerator Rotate(Vector3 axis, float angle, float duration = 1.0f)
    {
        isRotating = true;
        // The lever is spent when the turn starts, not when it finishes.
        GameManager.LeverUseCount--;
        Quaternion from = track.transform.rotation;
        Quaternion to = track.transform.rotation;
        // Right-multiplying applies the 90 degrees about the piece's own local axis.
        to *= Quaternion.Euler(axis * angle);

        float elapsed = 0.0f;
        while (elapsed < duration)
        {
            track.transform.rotation = Quaternion.Slerp(from, to, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact target, because the loop stops before elapsed / duration reaches 1.
        track.transform.rotation = to;
        isRotating = false;
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // The blue and red lines show the two exit directions getNextDirection can produce.
        Gizmos.DrawLine(track.transform.position, track.transform.position + (track.transform.forward * 5));

        Gizmos.color = Color.red;
        Gizmos.DrawLine(track.transform.position, track.transform.position + (-track.transform.right * 5));
    }
}
