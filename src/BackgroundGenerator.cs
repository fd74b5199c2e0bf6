/*
 * Scatters a field of randomly chosen, randomly tinted sprite prefabs around the player's start
 * position once, when the scene starts. Start seeds Unity's random generator and calls
 * SpawnRandomly many times. Each call picks a position, a color between colorFrom and colorTo, and
 * a prefab. Spawn then instantiates that prefab, colors it and moves it under the container.
 * OnValidate just sets an inspector color that turns green when prefabs, player and container are
 * all set.
 */
using System;
using UnityEngine;

public class BackgroundGenerator : MonoBehaviour
{
    [SerializeField] private Transform[] prefabs;
    [SerializeField] private Transform player;
    [SerializeField] private Color references = Color.red;

    [SerializeField] private Transform container;

    /// <summary>
    /// Adding multiples of these two diagonal axes spreads objects over a diamond ahead of the
    /// player. With x and z in 0.5..100, the offset's z runs from 1 to 200 and its x from -99.5 to
    /// 99.5.
    /// </summary>
    private Vector3 left = new Vector3(-1, 0, 1);
    private Vector3 right = new Vector3(1, 0, 1);

    [SerializeField] private Color colorFrom;
    [SerializeField] private Color colorTo;

    void OnValidate()
    {
        if (prefabs.Length > 0 && player && container)
        {
            references = Color.green;
        }
        else
        {
            references = Color.red;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        
        float bounds = 100f;

        // With bounds 100 this is 100 * 100 / 4 = 2500 spawns.
        int iterations = (int)(bounds * bounds / 4);
        for (int i = 0; i < iterations; i++)
        {
            SpawnRandomly(0.5f, bounds);
        }
    }

    void SpawnRandomly(float minRange, float maxRange)
    {
        float xPos = UnityEngine.Random.Range(minRange, maxRange);
        float zPos = UnityEngine.Random.Range(minRange, maxRange);
        
        // Places each object about one unit below the player, with a jitter of at most ±0.005, so
        // overlapping sprites get slightly different heights.
        float yPos = ((UnityEngine.Random.value - 0.5f) * 0.01f) - 1;
        Vector3 position = player.position + (xPos * left) + (zPos * right) + yPos * Vector3.up;
        Color color = Color.Lerp(colorFrom, colorTo, UnityEngine.Random.value);

        // The int overload of Random.Range excludes its upper bound, so index stays within
        // 0..Length-1.
        int index = UnityEngine.Random.Range(0, prefabs.Length);
        Transform prefab = prefabs[index];
        
        Spawn(prefab, position, color);
    }

    private void Spawn(Transform prefab, Vector3 position, Color color)
    {
        Transform obj = Instantiate(prefab, position, prefab.rotation);
        // The prefab's root needs a SpriteRenderer, or GetComponent returns null here.
        obj.GetComponent<SpriteRenderer>().color = color;
        // worldPositionStays true keeps the spawned position when the object moves under the
        // container.
        obj.SetParent(container, true);
    }
}
