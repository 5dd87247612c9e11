/*
 * At wake, hides its object when the setting is off, or otherwise labels it with the app version,
 * such as "Version 1.2".
 */
using TMPro;
using UnityEngine;

public class VersionDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_Text;

    private void Awake()
    {
        if (!GameSettings.Instance.ShowVersion)
        {
            gameObject.SetActive(false);
        }
        else
        {
            m_Text.text = $"Version {Application.version}";
        }
    }
}
