/*
 * Moves a tutorial marker onto a target and shows it. A GameObject target is located by projecting
 * its world position through the main camera into screen space. A RectTransform target is located
 * by converting its position into the marker's parent space. Only one target is stored at a time,
 * and the position is set once when the marker is shown, not followed afterwards.
 */
using UnityEngine;

namespace CyreFen
{
    public class TutorialIndicatorUI : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;

        private Transform tutorialObjectTransform;
        private RectTransform tutorialObjectRectTransform;

        public void ShowTutorial(GameObject objectToIndicate)
        {
            tutorialObjectTransform = objectToIndicate.transform;
            // The other target is cleared because PositionOnObjToIndicate checks the world
            // transform first.
            tutorialObjectRectTransform = null;
            PositionOnObjToIndicate();
            gameObject.SetActive(true);
        }
        
        public void ShowTutorial(RectTransform objectToIndicate)
        {
            tutorialObjectRectTransform = objectToIndicate;
            tutorialObjectTransform = null;
            PositionOnObjToIndicate();
            gameObject.SetActive(true);
        }

        public void HideTutorial()
        {
            tutorialObjectTransform = null;
            tutorialObjectRectTransform = null;
            gameObject.SetActive(false);
        }

        private void PositionOnObjToIndicate()
        {
            if (tutorialObjectTransform != null)
            {
                // This assumes Camera.main exists. The screen point is used directly as the
                // marker's position.
                Vector3 screenPosition = Camera.main.WorldToScreenPoint(tutorialObjectTransform.position);
                transform.position = screenPosition;
            }
            else if (tutorialObjectRectTransform != null)
            {
                // The target's world position is turned into parent-local space and assigned as
                // anchoredPosition.
                rectTransform.anchoredPosition = transform.parent.InverseTransformPoint(tutorialObjectRectTransform.position);
            }
        }
    }
}
