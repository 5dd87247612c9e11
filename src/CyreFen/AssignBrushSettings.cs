/*
 * Keeps a decal painter and a brush sound manager in step with the scenario's current brush. Start
 * subscribes to the brush-changed event and applies the current brush at once, each change runs
 * through SetBrushSettings, and OnDestroy unsubscribes.
 */
using PaintCore;
using PaintIn3D;
using UnityEngine;

namespace CyreFen
{
    public class AssignBrushSettings : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private CwPaintDecal m_DecalPainter;
        [SerializeField] private BrushSFXManager m_BrushSFXManager;

        private void Start()
        {
            ScenarioManager.Instance.onBrushChangedEvent.AddListener(OnBrushChanged);
            // Applies the brush already selected, so the painter is set up without waiting for a
            // change event.
            OnBrushChanged(ScenarioManager.Instance.CurrentBrush);
        }

        private void OnDestroy()
        {
            ScenarioManager.Instance.onBrushChangedEvent.RemoveListener(OnBrushChanged);
        }

        private void SetBrushSettings(Brush brush)
        {
            // A null brush sets the painter to radius 0 with no texture and drops the sound data,
            // instead of keeping the previous brush. An unassigned reference is skipped here and
            // below.
            if (brush == null)
            {
                if (m_DecalPainter != null)
                {
                    m_DecalPainter.Radius = 0;
                    m_DecalPainter.Texture = null;
                }
                if (m_BrushSFXManager != null)
                {
                    m_BrushSFXManager.BrushData = null;
                }
                
                return;
            }
            
            float size = brush.BrushData.Size;
            if (m_DecalPainter != null)
            {
                m_DecalPainter.Radius = size;
                m_DecalPainter.Texture = brush.BrushData.BrushTexture;
            }
            if (m_BrushSFXManager != null)
            {
                m_BrushSFXManager.BrushData = brush.BrushData;
            }
        }
        
        private void OnBrushChanged(Brush brush)
        {
            SetBrushSettings(brush);
        }
    }
}
