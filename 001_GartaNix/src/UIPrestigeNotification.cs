/*
 * Each frame, shows the prestige badge once the current wave reaches PrestigeManager's required
 * wave and hides it otherwise, calling SetActive only when the state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPrestigeNotification : MonoBehaviour
{
    [SerializeField]
    private Image image;

    // Update is called once per frame
    void Update()
    {
        // Both values count from zero, so a required wave of 9 is met once CurrentWave reaches 9.
        if (SpawnManager.Instance.CurrentWave >= PrestigeManager.Instance.RequiredWave)
        {
            if (!image.gameObject.activeSelf)
            {
                image.gameObject.SetActive(true);
            }
        }
        else
        {
            if (image.gameObject.activeSelf)
            {
                image.gameObject.SetActive(false);
            }
        }
    }
}
