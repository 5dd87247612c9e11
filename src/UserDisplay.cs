/*
 * Shows a player status label once GameManager exists. Offline play shows a fixed notice; online
 * play shows a setup notice while there is no active save game, and otherwise the player name, ID
 * and group. Start adds a listener for play mode changes, and, when the setting shows the display,
 * subscribes to the Firebase manager's validation and user-data events. Each of these calls
 * UpdateText.
 */
using System.Collections;
using CyreFen;
using TMPro;
using UnityEngine;

public class UserDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_Text;

    private IEnumerator Start()
    {
        // Waits frame by frame because GameManager.Instance can still be null when Start runs.
        while (GameManager.Instance == null)
        {
            yield return null;
        }

        // Added before the setting check, so it is registered whether or not the display is shown.
        GameManager.Instance.onPlayModeChangedEvent.AddListener(OnPlayModeChanged);

        if (!GameSettings.Instance.ShowUserDisplay)
        {
            gameObject.SetActive(false);
        }
        else
        {
            GameManager.Instance.FirebaseManager.onFinishValidation += UpdateText;
            GameManager.Instance.FirebaseManager.onUserDataUpdated += UpdateText;
            UpdateText();
        }
    }

    private void OnPlayModeChanged(GameSettings.PlayMode playMode)
    {
        UpdateText();
    }

    private void OnDestroy()
    {
        // Checks the same setting Start used, so it removes only the two handlers that Start
        // added.
        if (GameSettings.Instance.ShowUserDisplay)
        {
            GameManager.Instance.FirebaseManager.onFinishValidation -= UpdateText;
            GameManager.Instance.FirebaseManager.onUserDataUpdated -= UpdateText;
        }
    }

    private void UpdateText()
    {
        if (GameManager.Instance.PlayMode == GameSettings.PlayMode.Offline)
        {
            m_Text.text = "Playing Offline";
        }
        else
        {
            // In online mode, a null save game means the player is still being set up.
            if (GameManager.Instance.ActiveSaveGame == null)
            {
                m_Text.text = "Setting Up New Player";
            }
            else
            {
                m_Text.text =
                    $"Player: {GameManager.Instance.ActiveSaveGame.PlayerName}, Player ID: {GameManager.Instance.ActiveSaveGame.PlayerId}, " +
                    $"Group: {GameManager.Instance.ActiveSaveGame.GroupId}";
            }
        }
    }
}
