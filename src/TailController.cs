/*
 * Builds a chain of tail segments and drags it behind this object. AddPart creates the next prefab
 * from parts at the distance given by the matching spawnDistances entry, placed behind the last
 * segment. RemovePart and RemoveAllParts destroy segments from the end. Each Update walks the
 * chain outward from this object, pulling every segment to its set distance from the one before it
 * and turning it to face that one, so the tail trails like a rope.
 */
using System.Collections.Generic;
using UnityEngine;

public class TailController : MonoBehaviour
{
    [SerializeField] private Color status = Color.red;
    [SerializeField] private List<Transform> parts;
    [SerializeField] private List<float> spawnDistances = new List<float>();
    /// <summary>
    /// Live segments in chain order, with index 0 nearest this object. Its count is also the index
    /// of the next prefab and distance to use.
    /// </summary>
    private List<Transform> currentParts = new List<Transform>();
    public Transform container;

    public void AddPart()
    {
        // Calls beyond parts.Count are ignored.
        if (currentParts.Count >= parts.Count)
        {
            return;
        }

        float distance = spawnDistances[currentParts.Count];
        Quaternion rotation;
        Vector3 pos;
        if (currentParts.Count >= 2)
        {
            // This direction points from the last segment back toward the one before it, so the
            // new segment continues the line beyond the last.
            Vector3 direction = currentParts[^2].position - currentParts[^1].position;
            rotation = Quaternion.FromToRotation(Vector3.forward, direction) * parts[currentParts.Count].rotation;
            pos = currentParts[^1].position - direction.normalized * distance;
        }
        else if (currentParts.Count == 1)
        {
            // With one segment, the direction runs from that segment to this object, and the new
            // one goes on the far side of the segment.
            Vector3 direction = transform.position - currentParts[0].position;
            rotation = Quaternion.FromToRotation(Vector3.forward, -direction) * parts[currentParts.Count].rotation;
            pos = currentParts[0].position - direction.normalized * distance;
        }
        else
        {
            // With no segments, the first one goes distance units behind this object along world
            // -z.
            Vector3 direction = Vector3.forward;
            rotation = Quaternion.FromToRotation(Vector3.forward, -direction) * parts[currentParts.Count].rotation;
            pos = transform.position - direction.normalized * distance;
        }

        // Update resets every segment's rotation each frame, so the rotation set here lasts only
        // until then.
        Transform part = Instantiate(parts[currentParts.Count], pos, rotation);
        part.SetParent(container, true);
        currentParts.Add(part);
    }

    public void RemovePart()
    {
        if (currentParts.Count == 0)
        {
            return;
        }
        
        // Removes the segment added last, at the tail end.
        Destroy(currentParts[^1].gameObject);
        currentParts.RemoveAt(currentParts.Count - 1);
    }

    public void RemoveAllParts()
    {
        currentParts.ForEach(part => Destroy(part.gameObject));
        currentParts.Clear();
    }

    private void OnValidate()
    {
        if (spawnDistances.Count == parts.Count && container)
        {
            status = Color.green;
        }
        else
        {
            status = Color.red;
        }
    }

    void Update()
    {
        if (currentParts.Count == 0)
        {
            return;
        }
        
        Transform prev = transform;
        for (int i = 0; i < currentParts.Count; ++i)
        {
            Transform tr = currentParts[i];
            // Example: with spawnDistances[0] = 1 and the first segment 3 units behind the head,
            // it is pulled to 1 unit behind along the same line.
            Vector3 direction = tr.position - prev.position;
            // -direction points from the segment back to prev, so each segment faces the one in
            // front of it, with its prefab's own rotation applied on top.
            Quaternion towardPrev = Quaternion.FromToRotation(Vector3.forward, -direction);
            
            // If a segment sits exactly on prev, normalized gives zero and the segment stays on
            // prev.
            tr.position = prev.position + direction.normalized * spawnDistances[i];
            tr.rotation = towardPrev * parts[i].rotation;

            prev = tr;
        }
    }
}
