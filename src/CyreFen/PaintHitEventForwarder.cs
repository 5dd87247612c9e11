using PaintCore;
using PaintIn3D;
using UnityEngine;

namespace CyreFen
{
	/// <summary>
	/// Receives IHitPoint and IHitLine hits and forwards them through events.
	/// Restricts drawing to only render on paintable meshes.
	/// </summary>
	public class PaintHitEventForwarder : MonoBehaviour, IHitPoint, IHitLine
	{
		#region Events
		public delegate void HitPointDelegate( bool preview, int priority, float pressure, int seed, Vector3 position, Quaternion rotation );
		public delegate void HitLineDelegate( bool preview, int priority, float pressure, int seed, Vector3 position, Vector3 endPosition, Quaternion rotation, bool clip );

		/// <summary>This gets invoked every time the paint input has registered a hit point.</summary>
		public event HitPointDelegate HitPointEvent;

		/// <summary>This gets invoked every time the paint input has registered a hit line.</summary>
		public event HitLineDelegate HitLineEvent;
		#endregion Events

		private CwPaintableMeshTexture[] m_PaintableMeshes;

		#region Unity Methods
		void Awake()
		{
			// The paintable list is captured once here, so meshes created later are never matched.
			m_PaintableMeshes = FindObjectsByType<CwPaintableMeshTexture>( FindObjectsSortMode.None );
		}
		#endregion Unity Methods

		public void HandleHitPoint( bool preview, int priority, float pressure, int seed, Vector3 position, Quaternion rotation )
		{
			// Only process if hitting a paintable mesh
			if ( IsHitOnPaintableMesh( position ) )
			{
				HitPointEvent?.Invoke( preview, priority, pressure, seed, position, rotation );
			}
		}

		public void HandleHitLine( bool preview, int priority, float pressure, int seed, Vector3 position, Vector3 endPosition, Quaternion rotation, bool clip )
		{
			// Only process if hitting a paintable mesh
			if ( IsHitOnPaintableMesh( position ) )
			{
				HitLineEvent?.Invoke( preview, priority, pressure, seed, position, endPosition, rotation, clip );
			}
		}

		/// <summary>
		/// Check if the hit position is on a paintable mesh.
		/// Uses bounding box containment test.
		/// </summary>
		private bool IsHitOnPaintableMesh( Vector3 position )
		{
			// Renderer bounds are world-space axis-aligned boxes, so hits in empty space inside a
			// box pass too.
			foreach ( CwPaintableMeshTexture paintableMeshTexture in m_PaintableMeshes )
			{
				if ( paintableMeshTexture != null && paintableMeshTexture.gameObject.activeInHierarchy )
				{
					Renderer renderer = paintableMeshTexture.GetComponent<Renderer>();
					if ( renderer != null )
					{
						// Check if position is within the renderer's bounds
						if ( renderer.bounds.Contains( position ) )
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
