/*
 * Turns on every object in the serialized toActivates array when this component wakes.
 */
using UnityEngine;

public class ActivateOnAwake : MonoBehaviour
{
    [SerializeField]
    private GameObject[] toActivates;
	// Use this for initialization
	void Awake ()
	{
	    for (int i = 0; i < toActivates.Length; ++i)
	    {
	        toActivates[i].SetActive(true);
	    }
	   
	}

}
