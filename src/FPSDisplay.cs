/*
 * Shows the frame rate on a label each frame, unless the settings hide the object at wake.
 */
using TMPro;
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_Text;

    private void Awake()
    {
        if (!GameSettings.Instance.ShowFPS)
        {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Inverts the smoothed frame time, so 0.02 seconds per frame shows as "50 FPS".
        m_Text.text = $"{1f / Time.smoothDeltaTime:F0} FPS";
    }
}
