/*
 * Forwards EventSystem pointer clicks on this object to the serialized UnityEvent, so it fires on
 * click rather than on press.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CyreFen
{
    public class OnMouseDown : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private UnityEvent m_OnPointerDownEvent;
    

        public void OnPointerClick(PointerEventData eventData)
        {
            m_OnPointerDownEvent?.Invoke();
        }
    }
}
