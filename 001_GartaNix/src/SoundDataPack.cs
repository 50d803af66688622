using UnityEngine;

/// <summary>
/// A list of clips loaded and unloaded together by SoundMgr.LoadSoundPack/UnloadSoundPack; each
/// clip is Resources "Audios/" + basePath + "/" + name.
/// </summary>
public class SoundDataPack : ScriptableObject
{
    public string basePath;
    public string[] names;
}
