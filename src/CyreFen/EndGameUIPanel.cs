/*
 * Each time the end-game panel is enabled, it shows one of two texts from the inspector. The join
 * button appears only while the active save does not record a sign-up click.
 */
using TMPro;
using UnityEngine;

namespace CyreFen
{
    public class EndGameUIPanel : MonoBehaviour
    {
        [Header("Referenes")]
        [SerializeField] private TMP_Text m_EndGameText;

        [SerializeField] private GameObject m_JoinButtonObject;

        [Header("Texts")]
        [TextArea(4, 15)]
        [SerializeField] private string m_SignUpText;

        [TextArea(4, 15)]
        [SerializeField] private string m_AlreadySignedUpText;

        public void OnEnable()
        {
            // The flag is read on every enable, so a click made during play shows up the next time
            // the panel is enabled.
            m_EndGameText.text = GameManager.Instance.ActiveSaveGame.SignUpClicked ? m_AlreadySignedUpText : m_SignUpText;
            m_JoinButtonObject.SetActive(!GameManager.Instance.ActiveSaveGame.SignUpClicked);
        }
    }
}
