/*
 * Hides a set of GameObjects and components whenever this object is enabled, then turns them back
 * on once delay seconds of unscaled time have passed. OnEnable resets the timer and hasShown, so
 * every re-enable repeats the wait. Update stops counting after the single activation.
 */
using UnityEngine;

public class DelayedActivation : MonoBehaviour
{
    [SerializeField]
    private float delay = 1.5f;

    [SerializeField]
    private GameObject[] toActivateObjects;

    [SerializeField]
    private MonoBehaviour[] toActivateComponents;

    private float timer = 0;
    private bool hasShown = false;

    private void OnEnable()
    {
        // Targets are hidden first so they never appear before the wait, even if they were left
        // active from the previous cycle.
        Deactivate();
        timer = 0f;
        hasShown = false;
    }

    private void Update()
    {
        if (hasShown)
            return;

        // Unscaled time keeps the countdown running while Time.timeScale is zero; with the default
        // 1.5 seconds at 60 fps it fires on about the 90th frame.
        timer += Time.unscaledDeltaTime;
        if (timer >= delay)
        {
            Activate();
            hasShown = true;
        }
    }

    private void Activate()
    {
        if (toActivateObjects != null)
        {
            for (int i = 0; i < toActivateObjects.Length; i++)
            {
                // Unity's bool conversion skips empty slots and destroyed objects.
                if (toActivateObjects[i])
                {
                    toActivateObjects[i].SetActive(true);
                }
            }
        }

        if (toActivateComponents != null)
        {
            for (int i = 0; i < toActivateComponents.Length; i++)
            {
                if (toActivateComponents[i])
                {
                    toActivateComponents[i].enabled = true;
                }
            }
        }
    }

    private void Deactivate()
    {
        if (toActivateObjects != null)
        {
            for (int i = 0; i < toActivateObjects.Length; i++)
            {
                if (toActivateObjects[i])
                {
                    toActivateObjects[i].SetActive(false);
                }
            }
        }

        if (toActivateComponents != null)
        {
            for (int i = 0; i < toActivateComponents.Length; i++)
            {
                if (toActivateComponents[i])
                {
                    toActivateComponents[i].enabled = false;
                }
            }
        }
    }
}
