/*
 * Makes the no-ads purchase button show or hide itself whenever UI_SET_BTN_NO_ADS_ACTIVE is
 * raised, and starts the no-ads pack purchase on Buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINoAdsBtn : MonoBehaviour
{
    private Button btn;

    void Awake()
    {
        btn = GetComponent<Button>();
        // Subscribed in Awake and kept until OnDestroy, so the event can turn this object back on
        // after it has been deactivated.
        UIEvent.UI_SET_BTN_NO_ADS_ACTIVE += SetActive;
    }

    void OnDestroy()
    {
        UIEvent.UI_SET_BTN_NO_ADS_ACTIVE -= SetActive;
    }

    private void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    void Update()
    {
    }

    public void Buy()
    {
        bool isBuy = IapManager.Instance.BuyNoAdsPack();
    }
}
