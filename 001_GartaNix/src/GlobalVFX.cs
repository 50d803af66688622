/*
 * Keeps one live particle system per configured skill entry and plays or stops it in response to
 * global VFX events. Awake instantiates every prefab under the container and then subscribes the
 * handlers. OnDestroy removes the same three subscriptions so the static events hold no destroyed
 * object. Entries sharing a skill type are all played or stopped together.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GlobalVFX : MonoBehaviour
{
    [Serializable]
    public class SkillVFX
    {
        public ParticleSystem VFX_Prefab;
        public SkillType Skill_Type;
    }

    [SerializeField] private List<SkillVFX> SkillVFXPrefabs;
    [SerializeField] private Transform SkillVFXContainer;

    private List<SkillVFX> m_skillVFXList;

    private void Awake()
    {
        // Init must run before RegisterEvents so that no handler can iterate a null list.
        Init();
        RegisterEvents();
    }

    private void Init()
    {
        m_skillVFXList = new List<SkillVFX>();
        for (int i = 0; i < SkillVFXPrefabs.Count; i++)
        {
            SkillVFX newSkillVfx = new SkillVFX();
            newSkillVfx.Skill_Type = SkillVFXPrefabs[i].Skill_Type;
            // Stores the instantiated copy's ParticleSystem in place of the prefab, so Play and
            // Stop act on scene objects rather than the asset.
            newSkillVfx.VFX_Prefab = Instantiate<GameObject>(SkillVFXPrefabs[i].VFX_Prefab.gameObject, SkillVFXContainer).GetComponent<ParticleSystem>(); 
            m_skillVFXList.Add(newSkillVfx);
        }
    }
    private void RegisterEvents()
    {
        VFXEvents.GLOBAL_SKILL_VFX += TriggerSkillVFX;
        VFXEvents.STOP_GLOBAL_SKILL_VFX += StopSkillVFX;
        VFXEvents.TOWER_DESTROY_VFX += StopAllGlobalVFX;
    }

    private void OnDestroy()
    {
        VFXEvents.GLOBAL_SKILL_VFX -= TriggerSkillVFX;
        VFXEvents.STOP_GLOBAL_SKILL_VFX -= StopSkillVFX;
        VFXEvents.TOWER_DESTROY_VFX -= StopAllGlobalVFX;
    }

    private void TriggerSkillVFX(SkillType type)
    {
        for (int i = 0; i < m_skillVFXList.Count; i++)
        {
            SkillVFX vfx = m_skillVFXList[i];
            if (vfx.Skill_Type == type)
            {
                vfx.VFX_Prefab.Play();
            }
        }
    }

    private void StopSkillVFX(SkillType type)
    {
        for(int i = 0; i < m_skillVFXList.Count; i++)
        {
            SkillVFX vfx = m_skillVFXList[i];
            if(vfx.Skill_Type == type)
            {
                vfx.VFX_Prefab.Stop();
            }
        }
    }

    /// <summary>
    /// Stops every instance regardless of type when the tower-destroy event fires.
    /// </summary>
    private void StopAllGlobalVFX()
    {
        for (int i = 0; i < m_skillVFXList.Count; i++)
        {
            SkillVFX vfx = m_skillVFXList[i];
            vfx.VFX_Prefab.Stop();
        }
    }
}
