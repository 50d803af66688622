/*
 * Loads the Game scene asynchronously, yields each frame until loading finishes, then unloads the
 * Transition scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionScreen : MonoBehaviour
{
    IEnumerator Start()
    {
        var task = SceneManager.LoadSceneAsync("Game", LoadSceneMode.Single);
        while (!task.isDone)
        {
            yield return null;
        }

        SceneManager.UnloadSceneAsync("Transition");
    }
}
