/*
 * A loading panel that starts hidden and swaps a loading indicator for a continue instruction once
 * DoneLoading is called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    public class InGameLoadingUIPanel : FullScreenUIPanel
    {
        [SerializeField] private GameObject m_LoadingIndicator;
        [SerializeField] private GameObject m_ContinueInstruction;

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Hidden instantly and silently once base setup finishes.
            Hide(true, true);
        }

        public override void Show(bool skipAnimation = false, bool skipAudio = false)
        {
            // The indicator appears only for animated shows; an instant show keeps it off.
            m_LoadingIndicator.SetActive(!skipAnimation);
            m_ContinueInstruction.gameObject.SetActive(false);
            base.Show(skipAnimation, skipAudio);
        }

        public override void Hide(bool skipAnimation = false, bool skipAudio = false)
        {
            m_LoadingIndicator.SetActive(false);
            m_ContinueInstruction.gameObject.SetActive(false);
            base.Hide(skipAnimation, skipAudio);
        }

        public void DoneLoading()
        {
            // Leaves panel visibility alone; only the two child objects swap.
            m_LoadingIndicator.SetActive(false);
            m_ContinueInstruction.gameObject.SetActive(true);
        }
    }
}
