using ElraLix.Tweens;
using TMPro;
using UnityEngine;

/// <summary>
/// Coin released by a hit; it flies to the coin counter and disappears. The enemy has already
/// credited the coins, so the coin only shows the amount.
/// </summary>
public class ReleasedCoin : AutoKillObject
{
    [SerializeField] private TextMeshPro txtAmount;
    /// <summary>
    /// World position of the coin counter in the top bar.
    /// </summary>
    [SerializeField] private Vector3 coinCounterPosition;

    [HideInInspector]
    public double currency;

    public void ShowDisplay(bool showAmount, bool isCritical)
    {
        txtAmount.gameObject.SetActive(showAmount);
        txtAmount.text = "+" + LargeNumberDisplayer.NumberToString(currency);
        // A critical coin shows its amount larger.
        txtAmount.transform.localScale = Vector3.one * (isCritical ? 1.5f : 1f);

        TweenManager.Instance.ClearTweens(gameObject);
        TweenManager.Instance.DoMoveTween(EaseFunction.CubicOut, gameObject, coinCounterPosition, aliveTime);
    }
}
