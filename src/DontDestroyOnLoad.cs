using UnityEngine;
using UnityEngine.SceneManagement;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    private void Start()
    {
        // Only the first AudioSource found survives, so returning to a scene with its own music
        // object never plays it twice.
        if (FindObjectOfType<AudioSource>()?.transform != transform)
        {
            Destroy(gameObject);
        }
    }
}
