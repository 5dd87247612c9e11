/*
 * Plays one Wwise event from the serialized list through the shared audio manager. An unset or
 * empty list plays nothing.
 */
using UnityEngine;
using AK.Wwise;
using System.Collections.Generic;

namespace CyreFen
{
	public class PlayRandomSFX : MonoBehaviour
	{
		[SerializeField] private List<AK.Wwise.Event> m_SFXEvents;
	
		public void Play()
		{
			if (m_SFXEvents == null || m_SFXEvents.Count == 0)
			{
				return;
			}
		
			// The integer overload excludes the upper bound, so each index from 0 to Count - 1 can
			// be picked.
			int randomIndex = Random.Range(0, m_SFXEvents.Count);
			GameManager.Instance.AudioManager.PlaySFX(m_SFXEvents[randomIndex].Id);
		}
	}
}
