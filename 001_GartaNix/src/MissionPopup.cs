/*
 * Lists every mission. Start builds 25 rows from a template, keyed by MissionID 0 to 24. Each
 * UI_OPEN_MISSION_POPUP refreshes every row's name, progress, target and completed text from
 * MissionManager, then shows the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionPopup : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private GameObject missionPopupItem;
    [SerializeField] private Transform scrollRectTransform;

    private Dictionary<MissionID, UIMissionPopupItem> missionPopupItems;

    void Start()
    {
        missionPopupItems = new Dictionary<MissionID, UIMissionPopupItem>();
        // Each MissionID cast from 0 to 24 becomes a key, and the same 25 are read back in
        // OnOpenMissionPopup.
        for (int i = 0; i < 25; ++i)
        {
            var mission = GameObject.Instantiate(missionPopupItem.gameObject, scrollRectTransform).GetComponent<UIMissionPopupItem>();
            mission.gameObject.SetActive(true);
            missionPopupItems.Add((MissionID)i, mission);
        }
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so an open request in that gap would find missionPopupItems
        // not yet built.
        UIEvent.UI_OPEN_MISSION_POPUP += OnOpenMissionPopup;
    }
    private void OnDisable()
    {
        UIEvent.UI_OPEN_MISSION_POPUP -= OnOpenMissionPopup;
    }

    private void OnOpenMissionPopup()
    {
        var missionItems = MissionManager.Instance.MissionItems;
        // Every id from 0 to 24 must be present in MissionItems as well as in missionPopupItems.
        for (int i = 0; i < 25; ++i)
        {
            missionPopupItems[(MissionID)i].MissionName.text = missionItems[(MissionID)i].ID.ToString();
            missionPopupItems[(MissionID)i].Progress.text = missionItems[(MissionID)i].Progress.ToString();
            missionPopupItems[(MissionID)i].Target.text = missionItems[(MissionID)i].Target.ToString();
            missionPopupItems[(MissionID)i].IsCompleted.text = missionItems[(MissionID)i].IsCompleted.ToString();
        }

        panel.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }
}
