/*
 * Shows the current mandala as a decal. The projector is hidden at start, and on each scene load
 * the component checks the scenario's game mode settings. A guided mandala mode gets a
 * subscription to mandala changes and its current mandala is applied at once; any other mode hides
 * the decal. The settings object is kept so the next load or OnDestroy can remove the listener.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CyreFen
{
	public class AssignMandala : MonoBehaviour
	{
		[SerializeField] private DecalProjector m_DecalProjector;

		GuidedMandalaGameModeSettings m_GuidedMandalaGameModeSettings;

		#region Unity Methods
		void Start()
		{
			SceneManager.Instance.OnSceneLoadedEvent.AddListener( OnScenarioLoaded );
			// Hides the decal until a scenario load supplies a mandala.
			OnMandalaChanged( null );
		}

		void OnDestroy()
		{
			if ( m_GuidedMandalaGameModeSettings != null )
			{
				m_GuidedMandalaGameModeSettings.MandalaChangedEvent.RemoveListener( OnMandalaChanged );
			}

			SceneManager.Instance.OnSceneLoadedEvent.RemoveListener( OnScenarioLoaded );
		}
		#endregion Unity Methods

		#region Private Methods
		void OnScenarioLoaded()
		{
			// The previous scenario's subscription is dropped first, so listeners do not pile up.
			if ( m_GuidedMandalaGameModeSettings != null )
			{
				m_GuidedMandalaGameModeSettings.MandalaChangedEvent.RemoveListener( OnMandalaChanged );
			}

			if ( ScenarioManager.Instance.ScenarioData.GameModeSettings is GuidedMandalaGameModeSettings guidedMandalaGameModeSettings )
			{
				m_GuidedMandalaGameModeSettings = guidedMandalaGameModeSettings;
				m_GuidedMandalaGameModeSettings.MandalaChangedEvent.AddListener( OnMandalaChanged );
				OnMandalaChanged( m_GuidedMandalaGameModeSettings.CurrentMandala );
				return;
			}

			OnMandalaChanged( null );
		}

		void SetMandala( MandalaData mandalaData )
		{
			// Null also stands for a non-mandala mode, so the material is cleared and the
			// projector turned off.
			if ( mandalaData == null )
			{
				m_DecalProjector.material = null;
				m_DecalProjector.enabled = false;
				return;
			}

			m_DecalProjector.material = mandalaData.DecalMaterial;
			m_DecalProjector.enabled = true;
		}

		void OnMandalaChanged( MandalaData mandalaData ) => SetMandala( mandalaData );
		#endregion Private Methods
	}
}
