/*
 * A boot splash that paints three black frames, then loads the Game scene and unloads Boot once
 * loading completes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    private void Awake()
    {

    }

    private System.Collections.IEnumerator Start()
    {
        for (int i = 0; i < 3; i++)
        {
            GL.Clear(true, true, Color.black);
            yield return null;
        }

        AsyncOperation task = SceneManager.LoadSceneAsync("Game", LoadSceneMode.Single);
        // Polls once per frame until the load finishes.
        while (!task.isDone)
        {
            yield return null;
        }

        SceneManager.UnloadSceneAsync("Boot");
    }
}
