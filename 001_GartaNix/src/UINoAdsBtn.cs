using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that starts the remove-ads purchase through IapManager.
/// </summary>
public class UINoAdsBtn : MonoBehaviour
{
    private Button btn;

    void Awake()
    {
        btn = GetComponent<Button>();
    }

    void Update()
    {
    }

    public void Buy()
    {
        bool isBuy = IapManager.Instance.BuyNoAdsPack();
    }
}
