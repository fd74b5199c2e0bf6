/*
 * Destroys its object once it is more than maxDistance from the player, checking once a second in
 * a coroutine rather than every frame. The player field must be assigned before the first check;
 * LevelGenerator sets it on the obstacles it spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectRemover : MonoBehaviour
{
    public GameObject player;
    public float maxDistance = 20;
    public float currentDistance;
    // Start is called before the first frame update
    void Start()
    {
        // The coroutine loops forever and ends when its object is destroyed.
        StartCoroutine("OneSecUpdate");
    }

    IEnumerator OneSecUpdate()
    {
        while (true)
        {
            if (IsFarAway())
            {
                Destroy(this.gameObject);
            }

            yield return new WaitForSeconds(1);
        }
    }

    bool IsFarAway()
    {
        currentDistance = Vector3.Distance(transform.position, player.transform.position);
        if (currentDistance > maxDistance)
        {
            return true;
        }

        return false;
    }
}
