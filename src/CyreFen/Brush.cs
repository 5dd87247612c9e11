/*
 * Makes a brush react to the pointer: hovering turns on a wiggle, and a press registers it as the
 * scenario's current brush, then tweens it to a point in front of the main camera and deactivates
 * it. ReturnToOriginalPosition reactivates it and tweens it back. m_IsBeingPickedUp blocks hover
 * and presses while either tween runs, and enabling or disabling the object plays the appear and
 * disappear sounds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace CyreFen
{
	public class Brush : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
	{
		[SerializeField] private BrushData m_BrushData;
		[SerializeField] private YoyoRotationOverTime m_WiggleAnimation;
		public BrushData BrushData => m_BrushData;

		private Vector3 m_OriginalPosition;
		private Quaternion m_OriginalRotation;
		private Vector3 m_HoldRotation;

		private bool m_IsBeingPickedUp;

		Sequence m_PickUpAnimation;

		#region Unity Methods
		void Awake()
		{
			// Captured once, so every return goes to the placement the brush had when it woke.
			m_OriginalPosition = transform.position;
			m_OriginalRotation = transform.rotation;

			m_WiggleAnimation.enabled = false;
			m_HoldRotation = GameSettings.Instance.HoldBrushRotation;
		}

		void OnEnable()
		{
			m_BrushData.PlayAppearSFX();
		}

		void OnDisable()
		{
			m_BrushData.PlayDisappearSFX();
		}
		#endregion Unity Methods

		#region Event Handlers
		public void OnPointerEnter( PointerEventData eventData )
		{
			if ( m_IsBeingPickedUp )
			{
				return;
			}

			m_WiggleAnimation.enabled = true;
		}

		public void OnPointerExit( PointerEventData eventData )
		{
			m_WiggleAnimation.enabled = false;
			// Restores the rotation that the wiggle changed.
			transform.rotation = Quaternion.Euler( m_OriginalRotation.eulerAngles );
		}

		public void OnPointerDown( PointerEventData eventData )
		{
			if ( m_IsBeingPickedUp )
			{
				return;
			}

			bool hadOtherBrush = ScenarioManager.Instance.SetCurrentBrush( this );
			m_BrushData.PlayPickUpSFX();

			StopAllCoroutines();
			StartCoroutine( AnimateTowardsCamera( hadOtherBrush ) );
		}

		IEnumerator AnimateTowardsCamera( bool hadOtherBrush )
		{
			// When another brush was already held, the move waits one pick duration; the flag is
			// still false during that wait, so a second press restarts the coroutine.
			yield return new WaitForSeconds( hadOtherBrush ? GameSettings.Instance.PickBrushDuration : 0 );

			m_IsBeingPickedUp = true;

			m_PickUpAnimation?.Kill();
			// The hold point is half a unit ahead of the main camera.
			Vector3 holdPosition = Camera.main.transform.position + ( Camera.main.transform.forward * 0.5f );

			m_PickUpAnimation = DOTween.Sequence()
				.Join(
					transform.DOMove( holdPosition, GameSettings.Instance.PickBrushDuration )
						.SetEase( Ease.InOutCubic )
				).Join(
					transform.DORotate( m_HoldRotation, GameSettings.Instance.PickBrushDuration )
						.SetEase( Ease.InOutCubic )
				).OnComplete( () =>
				{
					m_IsBeingPickedUp = false;
					// Deactivating here triggers OnDisable and its disappear sound.
					gameObject.SetActive( false );
				} );
		}
		#endregion Event Handlers

		#region Public Methods
		public void ReturnToOriginalPosition()
		{
			AnimateToOriginalPosition();

			// Play SFX
			m_BrushData.PlayPutDownSFX();
		}
		#endregion Public Methods

		#region Private Methods
		private void AnimateToOriginalPosition()
		{
			m_IsBeingPickedUp = true;
			// Reactivating first, which also plays the appear sound, makes the tween visible.
			gameObject.SetActive( true );

			m_PickUpAnimation?.Kill();
			m_PickUpAnimation = DOTween.Sequence()
				.Join(
					transform.DOMove( m_OriginalPosition, GameSettings.Instance.PickBrushDuration )
						.SetEase( Ease.InOutCubic )
				).Join(
					transform.DORotate( m_OriginalRotation.eulerAngles, GameSettings.Instance.PickBrushDuration )
						.SetEase( Ease.InOutCubic )
				).OnComplete( () =>
				{
					m_IsBeingPickedUp = false;
				} );
		}
		#endregion Private Methods

		void OnDestroy()
		{
			m_PickUpAnimation?.Kill();
		}
	}
}
