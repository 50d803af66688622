/*
 * Reads a height and width from two fields, sets a windowed resolution, resets the profile and
 * tracking data, and loads the Game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class ScreenChoosen : MonoBehaviour
{
    [SerializeField] private InputField heightInput;
    [SerializeField] private InputField widthInput;


    void Awake()
    {
        // Destroys the parent object, this one included, when it wakes.
        Destroy(transform.parent.gameObject);
    }


    public void OnInputPressed ()
    {
        int height = 0;
        int width = 0;

        // Width is parsed only if height parses. If either fails, nothing happens.
        bool allGood = int.TryParse (heightInput.text, out height) && int.TryParse (widthInput.text, out width);


        if (allGood)
        {
            Screen.SetResolution (width, height, false);
            ProfileManager.Instance.ResetProfile();
            TrackingData.GetInstance().ClearTrackingData();
            SceneManager.LoadScene("Game");
        }
    }
}
