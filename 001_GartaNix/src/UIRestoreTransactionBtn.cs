using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button handler that asks the purchase manager to restore earlier purchases.
/// </summary>
public class UIRestoreTransactionBtn : MonoBehaviour {

    private Button btn;
	// Use this for initialization
	void Awake () {
        btn = GetComponent<Button>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void RestoreTransaction()
    {
        IapManager.Instance.RestoreTransaction();
    }
}
