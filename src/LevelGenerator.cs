/*
 * Spawns obstacles and finish lines ahead of a player moving along +z. FixedUpdate waits until the
 * player has moved spawnRate units past the last spawn. It then spawns a finish line if the player
 * has passed the next finish-line z, and one obstacle otherwise. Finish lines are spaced
 * finishLineDistance apart, counted from the start, and the spacing grows by 10% after each one.
 * ResetLevel, which Player calls on restart, destroys the spawned objects and restores the start
 * position and spacing.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public GameObject player;
    private Vector3 playerLastPosition;
    private Vector3 initPosition;
    public Transform[] obstaclePrefabs;
    public Transform FinishLinePrefab;
    public Transform container;
    public Vector3 offsetFromPlayer;
    public float spawnWideness;
    public float spawnRate;
    /// <summary>
    /// Starting at 1 puts the first finish line one spacing past the start.
    /// </summary>
    private int nextFinishLineIndex = 1;
    private float initFinishLineDistance;
    public float finishLineDistance;

    public Color references = Color.red;
    
    private void OnValidate()
    {
        if (player && obstaclePrefabs.Length > 0 && container && spawnWideness > 0 && spawnRate > 0)
        {
            references = Color.green;
        }
        else
        {
            references = Color.red;
        }
    }

    private void Start()
    {
        if (player)
        {
            initPosition = player.transform.position;
        }
        // Saves the configured spacing so ResetLevel can undo the growth that SpawnFinishLine
        // applies.
        initFinishLineDistance = finishLineDistance;
    }

    private void FixedUpdate()
    {
        if (!player)
        {
            return;
        }
        // Example: with spawnRate 5 and the last spawn at z 10, the next spawn happens on the
        // first step where the player is beyond z 15.
        if (player.transform.position.z > playerLastPosition.z + spawnRate)
        {
            // On such a step the finish line takes the obstacle's place.
            if (player.transform.position.z > GetNextFinishLineZ())
            {
                SpawnFinishLine();
            }
            else
            {
                SpawnObstacles(1);
            }

            playerLastPosition = player.transform.position;
        }
    }

    private void SpawnObstacles(int amount)
    {
        for (int i = 0; i < amount; ++i)
        {
            Vector3 pos = player.transform.position + offsetFromPlayer;
            // Spreads obstacles sideways within ±spawnWideness/2 of the spawn point.
            pos.x += UnityEngine.Random.Range(-spawnWideness / 2, spawnWideness / 2);
            Transform prefab = obstaclePrefabs[UnityEngine.Random.Range(0, obstaclePrefabs.Length)];
            
            Transform obj = Instantiate(prefab, pos, prefab.rotation, container);
            obj.Rotate(0, UnityEngine.Random.Range(0, 360),0);

            // ObjectRemover needs the player to measure its distance from it.
            if (obj.GetComponent<ObjectRemover>())
            {
                obj.GetComponent<ObjectRemover>().player = player;
            }
        }
    }

    private void SpawnFinishLine()
    {
        Vector3 pos = player.transform.position + offsetFromPlayer;
        Instantiate(FinishLinePrefab, pos, FinishLinePrefab.rotation, container);
        nextFinishLineIndex++;
        finishLineDistance *= 1.1f;
    }

    public void ResetLevel()
    {
        playerLastPosition = player.transform.position;
        initPosition = player.transform.position;
        nextFinishLineIndex = 1;
        finishLineDistance = initFinishLineDistance;

        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // fixed while this loop runs.
        for (int i = 0; i < container.childCount; ++i)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }
    
    private float GetNextFinishLineZ()
    {
        // The current spacing multiplies the whole index, so growth stretches every earlier gap
        // too. Example: with spacing 100, the first line is at start + 100; after it, spacing 110
        // and index 2 put the second at start + 220.
        return initPosition.z + (finishLineDistance * nextFinishLineIndex);
    }
}
