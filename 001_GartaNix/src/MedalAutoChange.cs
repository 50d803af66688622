/*
 * Keeps an Image showing MedalsConfig's current medal, refreshing it on enable, on Start and on
 * each ON_PRESTIGE_RESET.
 */
using UnityEngine;
using UnityEngine.UI;
using static GameEvents;

public class MedalAutoChange : MonoBehaviour
{
    [SerializeField] private MedalsConfig medalSprites;

    [SerializeField] private Image medalImage;

    private void Awake()
    {
        // Replaces any image assigned in the inspector with the Image on this GameObject.
        medalImage = GetComponent<Image>();
    }

    private void OnEnable()
    {
        UpdateMedal(0);
        ON_PRESTIGE_RESET += UpdateMedal;
    }

    private void OnDisable()
    {
        ON_PRESTIGE_RESET -= UpdateMedal;
    }

    private void Start()
    {
        UpdateMedal(0);
    }

    /// <summary>
    /// The prestige level argument is not used; the sprite comes from the config alone.
    /// </summary>
    private void UpdateMedal(long pretisgeLvl)
    {
        medalImage.sprite = medalSprites.GetCurrentMedal();
    }
}
