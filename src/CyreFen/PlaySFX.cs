/*
 * Plays the serialized Wwise event by id through the game's audio manager, and does nothing when
 * no event is assigned.
 */
using UnityEngine;
using AK.Wwise;

namespace CyreFen
{
	public class PlaySFX : MonoBehaviour
	{
		[SerializeField] private AK.Wwise.Event m_SFXEvent;
	
		public void Play()
		{
			if (m_SFXEvent == null)
			{
				return;
			}
		
			GameManager.Instance.AudioManager.PlaySFX(m_SFXEvent.Id);
		}
	}
}
