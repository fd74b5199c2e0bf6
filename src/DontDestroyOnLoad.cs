using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DontDestroyOnLoad : MonoBehaviour
{
    private bool isKept;

    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    private void Start()
    {
        // Only the music object kept from an earlier scene survives, whatever order the lookup finds
        // them in, so returning to a scene with its own music object never plays it twice.
        if (FindObjectsOfType<DontDestroyOnLoad>().Any(other => other.isKept))
        {
            Destroy(gameObject);
        }
        isKept = true;
    }
}
