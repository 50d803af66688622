/*
 * Holds an AudioSource reference and a flag marking it low priority.
 */
using UnityEngine;

public class AudioSourceController : MonoBehaviour
{
    [SerializeField]
    public AudioSource audioSource;

    public bool IsLowPriority = false;
}
