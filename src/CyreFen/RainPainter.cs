using UnityEngine;
using PaintIn3D;
using System.Collections.Generic;

namespace CyreFen
{
    public class RainPainter : MonoBehaviour
    {
        [SerializeField] AssignRainSettings m_AssignRainSettings;
        [Header("Painter")]
        [SerializeField] CwPaintDecal m_Painter;
        [SerializeField] LayerMask m_PaintLayer;
        [SerializeField] AK.Wwise.Event m_RainDropSingleEvent;
        [SerializeField] int m_PlayRainDropSingleEventMaxIntensity = 1;
        [Header("Decals")]
        [SerializeField] List<RainDecalData> m_DecalData = new List<RainDecalData>();

        [System.Serializable]
        public struct RainDecalData
        {
            public ParticleSystem m_DecalParticles;
            public LayerMask m_DecalLayer;
            public float m_MaxGroundAngleDeviation;
            public Vector3 m_RandomizeRotation;
        }

        ParticleSystem initiatorPS;
        List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

        bool m_LastSingleDropThresholdState;

        void OnEnable()
        {
            collisionEvents.Clear();
            initiatorPS = GetComponent<ParticleSystem>();

            m_LastSingleDropThresholdState = false;
        }

        void Update()
        {
            bool newState = m_AssignRainSettings.CurrentRainIntensity <= m_PlayRainDropSingleEventMaxIntensity;
            if (newState != m_LastSingleDropThresholdState)
            {
                m_LastSingleDropThresholdState = newState;
            }
        }

        void OnPaintCollision(GameObject other)
        {
            collisionEvents.Clear();

            if (other == null)
            {
                return;
            }
            int nHits = ParticlePhysicsExtensions.GetCollisionEvents(initiatorPS, other, collisionEvents);

            bool playSingleEvent = nHits > 0 && !(m_AssignRainSettings.CurrentRainIntensity > m_PlayRainDropSingleEventMaxIntensity);

            for (int n = 0; n < nHits; n++)
            {
                var intersection = collisionEvents[n].intersection;
                var normal = collisionEvents[n].normal;
                var originOffset = 0f;
                var origin = intersection + normal * originOffset;
                var rotation = Quaternion.LookRotation(-normal, Vector3.up);
                var rotationOffset = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), -normal);
                rotation *= rotationOffset;
                m_Painter.HandleHitPoint(false, 1, 1, Random.Range(0, 10000), origin, rotation);
            }


            if (playSingleEvent)
            {
    #if UNITY_EDITOR
                Debug.LogError("[AUDIO]: Playing single rain drop event");
    #endif
                GameManager.Instance.AudioManager.PlaySFX(m_RainDropSingleEvent.Id);
            }
        }

        void OnDecalCollision(GameObject other, RainDecalData decalData)
        {
            collisionEvents.Clear();

            if (other == null)
            {
                return;
            }

            int nHits = ParticlePhysicsExtensions.GetCollisionEvents(initiatorPS, other, collisionEvents);
            for (int n = 0; n < nHits; n++)
            {
                var angle = Vector3.Angle(collisionEvents[n].normal, Vector3.up);
                if (angle > decalData.m_MaxGroundAngleDeviation)
                {
                    continue;
                }

                var emitParams = new ParticleSystem.EmitParams();
                emitParams.position = collisionEvents[n].intersection;

                var euler = Quaternion.LookRotation(-collisionEvents[n].normal).eulerAngles;

                if (decalData.m_RandomizeRotation.x > 0.01f)
                {
                    euler.x += Random.Range(0, decalData.m_RandomizeRotation.x * 2) - decalData.m_RandomizeRotation.x;
                }

                if (decalData.m_RandomizeRotation.y > 0.01f)
                {
                    euler.y += Random.Range(0, decalData.m_RandomizeRotation.y * 2) - decalData.m_RandomizeRotation.y;
                }

                if (decalData.m_RandomizeRotation.z > 0.01f)
                {
                    euler.z += Random.Range(0, decalData.m_RandomizeRotation.z * 2) - decalData.m_RandomizeRotation.z;
                }

                emitParams.rotation3D = euler;

                decalData.m_DecalParticles.Emit(emitParams, 1);
                decalData.m_DecalParticles.Play();
            }
        }

        private void OnParticleCollision(GameObject other)
        {
            // Check if it's our paint layer
            if ((m_PaintLayer.value & (1 << other.layer)) != 0)
            {
                OnPaintCollision(other);
            }

            // Check if it's our decal layer
            foreach (var decalData in m_DecalData)
            {
                if ((decalData.m_DecalLayer.value & (1 << other.layer)) != 0)
                {
                    OnDecalCollision(other, decalData);
                }
            }
        }
    }
}
