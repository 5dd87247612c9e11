/*
 * Calls Clear on each listed paintable texture and skips null entries.
 */
using System.Collections.Generic;
using PaintCore;
using PaintIn3D;
using UnityEngine;

namespace CyreFen
{
	/// <summary>
	/// Simple script that clears all paint from the assigned paintable textures.
	/// </summary>
	public class ClearPaint : MonoBehaviour
	{
		[Header( "References" )]
		[SerializeField] private List<CwPaintableMeshTexture> m_PaintableTextures;

		#region Private Methods
		private void ClearAllPaint()
		{
			// An unset or empty list returns before anything is logged.
			if ( this.m_PaintableTextures == null || this.m_PaintableTextures.Count <= 0 )
			{
				return;
			}

			Debug.Log( "ClearAllPaint: " + this.m_PaintableTextures.Count );
			foreach ( CwPaintableMeshTexture paintableTexture in this.m_PaintableTextures )
			{
				// Destroyed or unassigned entries compare equal to null in Unity and are passed
				// over.
				if ( paintableTexture != null )
				{
					paintableTexture.Clear();
				}
			}
		}
		#endregion Private Methods
	}
}
