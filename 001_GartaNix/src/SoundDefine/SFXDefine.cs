using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoundDefine
{
    /// <summary>
    /// The SFX database: how each sound id plays (SoundMgr.m_database).
    /// </summary>
    public class SFXDefine : ScriptableObject
    {
        public List<SoundMapping> soundMappingList;
    }

    [Serializable]
    public class SoundMapping
    {
        public ID id;
        public SFXData data;
    }
}
