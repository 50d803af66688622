/*
 * Shows the ceiling of 1 / deltaTime as frames per second, so 0.016 s gives 62.5 and reads 63;
 * Awake destroys the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsText : MonoBehaviour
{
    [SerializeField] private Text txt;
    private const string FPS = "FPS: ";
    
    void Awake()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        txt.text = FPS + Mathf.Ceil(1 / Time.deltaTime);
    }
}
