/*
 * Simulates a simple launched particle. Animate resets it to its start pose, starts a countdown
 * and picks a random velocity. Each Update then counts down, deactivating the object once the
 * timer drops below zero, and moves and spins the object by that velocity under drag and gravity.
 * If the object is enabled without Animate, the timer starts at zero and the first Update
 * deactivates it.
 */
using System;
using UnityEngine;

namespace Prirevio.Utilities
{
    public class PhysicsParticle : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private float m_Duration = 1f;
        /// <summary>
        /// The x and y components are the lower and upper bounds of the random horizontal speed
        /// that Animate picks; m_ForceY works the same way for the vertical speed.
        /// </summary>
        [SerializeField, MinMaxVector2(-100f, 100f)] private Vector2 m_ForceX = Vector2.zero;
        [SerializeField, MinMaxVector2(0f, 100f)] private Vector2 m_ForceY = Vector2.zero;
        [SerializeField] private float m_Gravity = 1f;
        [SerializeField] private float m_Drag = 1f;
        [SerializeField] private float m_RotationMultiplier = 1f;

        private Vector2 m_Velocity = Vector2.zero;
        private Vector2 m_StartPosition = Vector2.zero;

        private Transform m_Transform;
        private float m_CountdownTimer;

        private void Awake()
        {
            m_Transform = GetComponent<Transform>();

            // The start position is taken in local space, as Animate applies it as localPosition.
            SetStartPosition(m_Transform.localPosition);
        }

        private void Update()
        {
            HandleTimer();
            HandleMovement();
        }

        private void HandleTimer()
        {
            m_CountdownTimer -= Time.deltaTime;
            if (m_CountdownTimer < 0.0f)
            {
                // HandleMovement still runs in this same Update after the deactivation.
                gameObject.SetActive(false);
            }
        }

        private void HandleMovement()
        {
            // Fake drag by scaling it with direction and reverse it until it reaches 0
            float signX = Mathf.Sign(m_Velocity.x);
            m_Velocity.x -= m_Drag * signX * Time.deltaTime;
            float newSignX = Mathf.Sign(m_Velocity.x);
            // Mathf.Sign returns 1 for zero, so a resting velocity is pushed negative and then
            // reset here. For example, vx 0.01 with drag 1 and dt 0.02 gives -0.01; the sign flips
            // and vx becomes 0 rather than reversing.
            if (signX != newSignX)
            {
                m_Velocity.x = 0;
                newSignX = 0;
            }

            // Apply gravity
            m_Velocity.y -= m_Gravity * Time.deltaTime;

            // Apply velocity to position            
            Vector3 pos = m_Transform.position;
            pos.x += m_Velocity.x * Time.deltaTime;
            pos.y += m_Velocity.y * Time.deltaTime;
            // The position moves in world space, while Animate resets the local position.
            m_Transform.position = pos;

            // Apply euler angles of z to particle
            float rotAmount = ((m_Velocity.x * m_RotationMultiplier) * -1) * Time.deltaTime;
            // The spin opposes horizontal motion: vx 10 with multiplier 1 and dt 0.02 turns the
            // particle by -0.2 degrees around z this frame.
            Quaternion quaternion = Quaternion.Euler(0f, 0f, rotAmount);
            Quaternion newRotation = m_Transform.rotation * quaternion;
            m_Transform.rotation = newRotation;
        }

        public void SetStartPosition(Vector3 startPosition)
        {
            m_StartPosition = startPosition;
        }

        public void Animate()
        {
            // On the first call, activating runs Awake, so m_Transform is set before it is used
            // below.
            gameObject.SetActive(true);
            m_Transform.localPosition = m_StartPosition;
            m_Transform.localRotation = Quaternion.identity;

            m_CountdownTimer = m_Duration;

            // Set force as velocity
            float forceX = UnityEngine.Random.Range(m_ForceX.x, m_ForceX.y);
            float forceY = UnityEngine.Random.Range(m_ForceY.x, m_ForceY.y);
            m_Velocity = new Vector2(forceX, forceY);
        }
    }
}
