/*
 * Runs the base panel setup, then starts the theme music, handing the AudioManager both the start
 * and stop events from GameSettings.
 */
using System.Collections;
using Prirevio.UIUtilities;
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    public class IntroUIPanel : FullScreenUIPanel
    {
        protected override IEnumerator Start()
        {
            yield return base.Start();

            GameManager.Instance.AudioManager.PlayMusic
            (
                GameSettings.Instance.ThemeMusicStartEvent.Id,
                GameSettings.Instance.ThemeMusicStopEvent.Id
            );
        }
    }
}
