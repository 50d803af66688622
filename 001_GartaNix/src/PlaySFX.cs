/*
 * Plays the inspector-chosen sound ID through SoundMgr when Play is called.
 */
using UnityEngine;

public class PlaySFX : MonoBehaviour
{
    [SerializeField]
    private SoundDefine.ID SoundID;

    public void Play()
    {
        SoundMgr.Instance.PlaySFX(SoundID);
    }
}
