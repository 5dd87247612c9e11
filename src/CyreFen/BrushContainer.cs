/*
 * Spawns one brush per data entry into matching slots and shows or hides them one by one with
 * random delays. Opening hides every brush, activates the parent, then turns brushes on in list
 * order; closing turns them off in order and deactivates the parent after the last delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CyreFen
{
	public class BrushContainer : MonoBehaviour
	{
		[SerializeField] private List<Transform> m_BrushSlots;
		[SerializeField] private GameObject m_BrushParent;
		[SerializeField] private AK.Wwise.Event m_OpenSoundEvent;
		[SerializeField] private AK.Wwise.Event m_CloseSoundEvent;

		[SerializeField] private float m_DelayBetweenBrushesMin = 0.4f;
		[SerializeField] private float m_DelayBetweenBrushesMax = 1.2f;
		[SerializeField] private float m_MinDifferenceBetweenDelays = 0.35f;

		List<GameObject> m_Brushes = new List<GameObject>();

		public bool IsOpen => m_BrushParent.activeSelf;

		public void OpenBrushContainer( bool playSound = true )
		{
			if ( playSound )
			{
				GameManager.Instance.AudioManager.PlaySFX( m_OpenSoundEvent.Id, null );
			}

			// Open and close stop the other's coroutine first, so only the latest call toggles the
			// brushes.
			StopAllCoroutines();
			StartCoroutine( ActivateBrushesWithDelay( true ) );
		}

		public void CloseBrushContainer( bool playSound = true )
		{
			if ( playSound )
			{
				GameManager.Instance.AudioManager.PlaySFX( m_CloseSoundEvent.Id, null );
			}

			StopAllCoroutines();
			StartCoroutine( ActivateBrushesWithDelay( false ) );
		}

		/// <summary>
		/// Each delay is redrawn until it differs from the previous one by at least
		/// m_MinDifferenceBetweenDelays: with the defaults, after 0.6 a draw of 0.8 is rejected
		/// (gap 0.2) and 1.0 is kept. The first delay is compared with 0.
		/// </summary>
		IEnumerator ActivateBrushesWithDelay( bool activate )
		{
			if ( activate )
			{
				// First turn them off
				m_Brushes.ForEach( ( brush ) => brush.SetActive( false ) );
				// Then enable
				m_BrushParent.SetActive( true );
			}

			float lastDelay = 0;
			foreach ( GameObject brush in m_Brushes )
			{
				brush.SetActive( activate );
				float delay;
				do
				{
					delay = Random.Range( m_DelayBetweenBrushesMin, m_DelayBetweenBrushesMax );
				}
				while ( Mathf.Abs( delay - lastDelay ) < m_MinDifferenceBetweenDelays );

				lastDelay = delay;
				// The wait also follows the last brush, so the parent closes one delay later.
				yield return new WaitForSeconds( delay );
			}

			if ( !activate )
			{
				m_BrushParent.SetActive( false );
			}
		}

		public void SpawnBrushes( List<BrushData> brushes )
		{
			for ( int i = 0; i < brushes.Count; i++ )
			{
				SpawnBrush( brushes[ i ], i );
			}
		}

		public void DespawnBrushes()
		{
			foreach ( GameObject brush in m_Brushes )
			{
				Destroy( brush );
			}
			m_Brushes.Clear();
		}

		void SpawnBrush( BrushData brushData, int index )
		{
			// Brush i goes into slot i, so there must be at least as many slots as brushes; the
			// local transform reset seats it on the slot.
			GameObject brush = Instantiate( brushData.Prefab, m_BrushSlots[ index ] );
			brush.transform.localPosition = Vector3.zero;
			brush.transform.localRotation = Quaternion.identity;
			brush.transform.localScale = Vector3.one;
			m_Brushes.Add( brush );
		}
	}
}
