/*
 * Public scene-navigation handlers for UI buttons; each loads a named scene asynchronously or
 * quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonCallbacks : MonoBehaviour
{
    public void PlayGame()
    {
        // Removes the object of the first AudioSource found, if there is one, before the level
        // loads.
        Destroy(FindObjectOfType<AudioSource>()?.gameObject);
        SceneManager.LoadSceneAsync("Level"); // Go!
    }

    public void ShowCredits()
    {
        SceneManager.LoadSceneAsync("Credits");
    }
    
    public void MainMenu()
    {
        SceneManager.LoadSceneAsync("MainMenu");
    }

    
    public void ExitGame()
    {
        Application.Quit();
    }
}
