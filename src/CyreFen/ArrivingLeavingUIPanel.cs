/*
 * Shows the sigil of a scenario's path on a full-screen panel used when arriving at or leaving a
 * scenario. The panel hides itself once the base start has finished. SetScenarioData then sets the
 * sprite from the path that GameSettings gives for the scenario, or clears it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    using System.Collections;

    public class ArrivingLeavingUIPanel : FullScreenUIPanel
    {
        [SerializeField] private Image m_SigilImage;

        protected override IEnumerator Start()
        {
            // The hide waits until the base panel's Start coroutine has finished, so it runs after
            // whatever setup that coroutine does.
            yield return base.Start();
            Hide(true, true);
        }

        public void SetScenarioData(ScenarioData scenarioData, bool arriving)
        {
            if (m_SigilImage == null)
            {
                Debug.LogError("SigilImage is null, so no Sigil shown during Arriving/Leaving UI");
                return;
            }

            if (scenarioData == null || GameSettings.Instance == null)
            {
                Debug.LogError($"SetScenarioData missing dependency: " +
                               $"scenarioData={(scenarioData == null ? "null" : "ok")}, " +
                               $"GameSettings.Instance={(GameSettings.Instance == null ? "null" : "ok")}");
                // Clears the sprite so that a sigil from an earlier scenario is not left on screen
                // when a dependency is missing.
                m_SigilImage.sprite = null;
                return;
            }

            var path = GameSettings.Instance.GetPath(scenarioData);
            // A scenario for which GameSettings finds no path also ends up with an empty sprite.
            m_SigilImage.sprite = path != null ? path.Sigil : null;
        }
    }
}
