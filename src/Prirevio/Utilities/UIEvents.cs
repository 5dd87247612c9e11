using Prirevio.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Prirevio.Utilities
{
	/// <summary> UIEvents triggers a configurable UI event when this component 
	/// is clicked or double clicked.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class UIEvents : MonoBehaviour, IPointerClickHandler
	{
		/// <summary> Event triggered when this component is clicked. </summary>
		public event VoidDelegate ClickedEvent;
		/// <summary> Unity event triggered when this component is clicked. </summary>
		public UnityEvent ClickedUnityEvent;
		/// <summary> Event triggered when this component is double clicked. </summary>
		public event VoidDelegate DoubleClickedEvent;
		/// <summary> Unity event triggered when this component is double clicked. </summary>
		public UnityEvent DoubleClickedUnityEvent;

		/// <summary> Called when this component is clicked.  </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (ClickedEvent != null)
			{
				ClickedEvent();
			}

			// UnityEvent fields set in the Inspector are normally created by serialization; this
			// check covers instances created from code.
			if (ClickedUnityEvent != null)
			{
				ClickedUnityEvent.Invoke();
			}

			// clickCount is 2 only on the second click of a double click. That click has already
			// raised the single-click events above, so a double click raises the click events
			// twice and the double-click events once.
			if (eventData.clickCount == 2)
			{
				// double click

				if (DoubleClickedEvent != null)
				{
					DoubleClickedEvent();
				}

				if (DoubleClickedUnityEvent != null)
				{
					DoubleClickedUnityEvent.Invoke();
				}
			}
		}
	}
}
