/*
 * Loads the current stencil's PNG data into a paintable mesh texture. On each scene load it drops
 * its old stencil-change subscription; a stencil painting mode is then subscribed and its current
 * stencil applied at once, while any other mode passes null.
 */
using PaintIn3D;
using UnityEngine;

namespace CyreFen
{
	public class AssignStencil : MonoBehaviour
	{
		[Header( "References" )]
		[SerializeField] private CwPaintableMeshTexture m_PaintableMeshTexture;
		StencilPaintingGameModeSettings m_StencilPaintingGameModeSettings;

		#region Unity Methods
		void Start()
		{
			SceneManager.Instance.OnSceneLoadedEvent.AddListener( OnScenarioLoaded );
			OnStencilChanged( null );
		}

		void OnDestroy()
		{
			if ( m_StencilPaintingGameModeSettings != null )
			{
				m_StencilPaintingGameModeSettings.StencilChangedEvent.RemoveListener( OnStencilChanged );
			}

			SceneManager.Instance.OnSceneLoadedEvent.RemoveListener( OnScenarioLoaded );
		}
		#endregion Unity Methods

		#region Private Methods
		void OnScenarioLoaded()
		{
			// The previous scenario's subscription is dropped first, so listeners do not pile up.
			if ( m_StencilPaintingGameModeSettings != null )
			{
				m_StencilPaintingGameModeSettings.StencilChangedEvent.RemoveListener( OnStencilChanged );
			}

			if ( ScenarioManager.Instance.ScenarioData.GameModeSettings is StencilPaintingGameModeSettings stencilPaintingGameModeSettings )
			{
				m_StencilPaintingGameModeSettings = stencilPaintingGameModeSettings;
				m_StencilPaintingGameModeSettings.StencilChangedEvent.AddListener( OnStencilChanged );
				// Applies the stencil already selected without waiting for a change event.
				OnStencilChanged( m_StencilPaintingGameModeSettings.CurrentStencil );
				return;
			}

			OnStencilChanged( null );
		}

		void ApplyStencil( StencilData stencil )
		{
			// A null stencil leaves the texture as it is, so a scenario without a stencil resets
			// nothing; a missing texture reference likewise skips the load.
			if ( stencil == null )
			{
				return;
			}

			if ( m_PaintableMeshTexture != null )
			{
				m_PaintableMeshTexture.LoadFromData( stencil.GetTextureAsPNG(), true );
			}
		}

		void OnStencilChanged( StencilData stencil ) => ApplyStencil( stencil );
		#endregion Private Methods
	}
}
