/*
 * Counts seconds while the object is enabled. When appearTime is reached, it invokes OnClose and
 * deactivates the object, and enabling it again restarts the count from zero.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoClosePopup : MonoBehaviour
{

    [SerializeField]
    private float appearTime = 30;

    [SerializeField]
    private UnityEvent OnClose;

    private float timer = 0;

    void OnEnable()
    {
        timer = 0;
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer >= appearTime)
        {
            timer = 0;
            OnClose.Invoke();
            gameObject.SetActive(false);
        }
    }
}
