using Prirevio.Utilities;
using System;
using UnityEngine;

/// <summary> Event called when one or more values in (a) Transform component changed.</summary>
namespace Prirevio.Utilities
{
	/// <summary> Attached to a Transform game object, this script communicates events for
	/// changes to the game object's Transform Component.</summary>
	[RequireComponent(typeof(Transform))]
	public class TransformChangedEvents : MonoBehaviour
	{
		/// <summary> Delegate for the Changed&lt;Vector3&gt;() event. </summary>
		/// <param name="newVector3"> The updated value of the source Transform property. </param>
		/// <param name="oldVector3"> The previous value of the source Transform property. </param>
		public delegate void ChangedVector3Delegate(Vector3 newVector3, Vector3 oldVector3);
		/// <summary> Delegate for the TwoChanged&lt;Vector3&gt;&lt;Vector3&gt;() event. </summary>
		/// <param name="newFirstVector3"> The updated value of the first source Transform property. </param>
		/// <param name="oldFirstVector3"> The previous value of the first source Transform property. </param>
		/// <param name="newSecondVector3"> The updated value of the second source Transform property. </param>
		/// <param name="oldSecondVector3"> The previous value of the second source Transform property. </param>
		public delegate void TwoChangedVector3sDelegate(
			Vector3 newFirstVector3, Vector3 oldFirstVector3,
			Vector3 newSecondVector3, Vector3 oldSecondVector3);

		/// <summary> Delegate for the Changed&lt;Quaternion&gt;() event. </summary>
		/// <param name="newQuaternion"> The updated value of the source Transform property. </param>
		/// <param name="oldQuaternion"> The previous value of the source Transform property. </param>
		public delegate void ChangedQuaternionDelegate(
			Quaternion newQuaternion, Quaternion oldQuaternion);
		/// <summary> Delegate for the TwoChanged&lt;Quaternion&gt;&lt;Quaternion&gt;() event. </summary>
		/// <param name="newFirstQuaternion"> The updated value of the first source Transform
		/// property. </param>
		/// <param name="oldFirstQuaternion"> The previous value of the first source Transform
		/// property. </param>
		/// <param name="newSecondQuaternion"> The updated value of the second source Transform
		/// property. </param>
		/// <param name="oldSecondQuaternion"> The previous value of the second source Transform
		/// property. </param>
		public delegate void TwoChangedQuaternionsDelegate(
			Quaternion newFirstQuaternion, Quaternion oldFirstQuaternion,
			Quaternion newSecondQuaternion, Quaternion oldSecondQuaternion);

		/// <summary> TransformState holds a snapshot of the values of all Transform properties
		/// altered by TransformChangedEvents. The default constructor initializes values to the identity
		/// transformation - i.e. World and Local Position are set to Vector3.zero; World and Local
		/// Rotation are set to Quaternion.identity; and Local Scale is set to Vector3.one.</summary>
		public class TransformState
		{
			public Vector3 WorldPosition { get { return m_WorldPosition; } }
			private Vector3 m_WorldPosition = Vector3.zero;
			public Vector3 LocalPosition { get { return m_LocalPosition; } }
			private Vector3 m_LocalPosition = Vector3.zero;
			public Quaternion WorldRotation { get { return m_WorldRotation; } }
			private Quaternion m_WorldRotation = Quaternion.identity;
			public Quaternion LocalRotation { get { return m_LocalRotation; } }
			private Quaternion m_LocalRotation = Quaternion.identity;
			public Vector3 LocalScale { get { return m_LocalScale; } }
			private Vector3 m_LocalScale = Vector3.one;

			/// <summary> Default constructor. Sets the transform state to the identity
			/// transformation. </summary>
			public TransformState()
			{
				m_WorldPosition = Vector3.zero;
				m_LocalPosition = Vector3.zero;
				m_WorldRotation = Quaternion.identity;
				m_LocalRotation = Quaternion.identity;
				m_LocalScale = Vector3.one;
			}
			/// <summary>
			/// Takes its values from the given transform instead of the identity defaults.
			/// </summary>
			public TransformState(Transform transform)
			{
				UpdateState(transform);
			}

			/// <summary>
			/// Overwrites every field from the transform. The transform must not be null.
			/// </summary>
			public void UpdateState(Transform transform)
			{
				m_WorldPosition = transform.position;
				m_LocalPosition = transform.localPosition;

				m_WorldRotation = transform.rotation;
				m_LocalRotation = transform.localRotation;
				m_LocalScale = transform.localScale;
			}
		}

		/// <summary> Delegate for the TransformPropertiesChanged() event. </summary>
		/// <param name="newPosition"> The updated value of the Transform
		/// transformation's position component when the event occurred.</param>
		/// <param name="newRotation"> The updated value of the Transform transformation's
		/// rotation component when the event occurred. </param>
		/// <param name="newScale"> The updated value of the Transform transformation's
		/// scale component when the event occurred. </param>
		/// <param name="oldPosition"> The previous value of the Transform transformation's
		/// position component when the event occurred.</param>
		/// <param name="oldRotation"> The previous value of the Transform transformation's
		/// rotation component when the event occurred. </param>
		/// <param name="oldScale"> The previous value of the Transform transformation's
		/// scale component when the event occurred. </param>
		public delegate void ChangedTransformDelegate(
			Vector3 newPosition, Quaternion newRotation, Vector3 newScale,
			Vector3 oldPosition, Quaternion oldRotation, Vector3 oldScale);

		public delegate void ChangedTransformStateDelegate(
			TransformState newTransformState, TransformState oldTransformState);

		/// <summary> The Transform component being watched. </summary>
		public Transform Transform
		{
			get { return m_Transform; }
		}
		private Transform m_Transform;

		/// <summary> Called when the game object's position value is altered. </summary>
		public event ChangedVector3Delegate WorldPositionChangedEvent;
		/// <summary> Called when the game object's local position value is altered. </summary>
		public event ChangedVector3Delegate LocalPositionChangedEvent;
		/// <summary> Called when either the game object's position or local position
		/// values are altered. </summary>
		public event TwoChangedVector3sDelegate PositionChangedEvent;
		/// <summary> Called when the game object's rotation value is altered. </summary>
		public event ChangedQuaternionDelegate WorldRotationChangedEvent;
		/// <summary> Called when the game object's local rotation value is altered. </summary>
		public event ChangedQuaternionDelegate LocalRotationChangedEvent;
		/// <summary> Called when either the game object's rotation or local rotation
		/// values are altered. </summary>
		public event TwoChangedQuaternionsDelegate RotationChangedEvent;
		/// <summary> Called when the game object's local scale value is altered. </summary>
		public event ChangedVector3Delegate LocalScaleChangedEvent;
		/// <summary> Called when the game object's scale value is altered. </summary>
		public event ChangedVector3Delegate ScaleChangedEvent;
		/// <summary> Called when at least one of the transform's world Position, Rotation, or Scale
		/// values are altered. </summary>
		public event ChangedTransformDelegate WorldTransformChangedEvent;
		/// <summary> Called when at least one of the transform's local Position, Rotation, or Scale
		/// values are altered. </summary>
		public event ChangedTransformDelegate LocalTransformChangedEvent;
		/// <summary> Called when at least one of the properties in the transform are altered. </summary>
		public event ChangedTransformStateDelegate TransformChangedEvent;

		TransformState m_CurrentTransformState;
		TransformState m_LastTransformState;

		void Awake()
		{
			m_Transform = GetComponent<Transform>();

			// Two separate instances, so that refreshing one snapshot in place never alters the
			// other. Both start from the transform's values at Awake, so no event fires for the
			// starting pose.
			m_CurrentTransformState = new TransformState(m_Transform);
			m_LastTransformState = new TransformState(m_Transform);
		}

		void Update()
		{
			// update current state to compare against the last state
			if (m_CurrentTransformState != null)
			{
				// Refresh the current snapshot before CheckState so the comparison sees this
				// frame's values against the values stored at the end of the previous Update.
				m_CurrentTransformState.UpdateState(m_Transform);
			}

			CheckState();

			// set last state to current state for next Update()
			if (m_LastTransformState != null)
			{
				// The last snapshot is refreshed only after CheckState has run, so every handler
				// receives the previous frame's values as "old". If this line ran before the
				// check, both snapshots would match and no event would ever fire.
				m_LastTransformState.UpdateState(m_Transform);
			}
		}

		void CheckState()
		{
			// Guards against calls made before Awake has created the snapshots and cached the
			// transform.
			if (m_Transform == null ||
				m_CurrentTransformState == null ||
				m_LastTransformState == null)
			{
				return;
			}

			// With no subscribers the method returns early, but Update still refreshes both
			// snapshots, so a handler added later compares against the last frame rather than an
			// old state.
			if (!HasSubscribers()) return;

			bool hasWorldTransformChanged = false;
			// The local flag starts out from the same comparisons made below, so the assignments
			// to true further down never change its value. The world flag starts false and is set
			// only by world position or world rotation changes.
			bool hasLocalTransformChanged = 
				m_CurrentTransformState.LocalPosition != m_LastTransformState.LocalPosition ||
				m_CurrentTransformState.LocalRotation != m_LastTransformState.LocalRotation ||
				m_CurrentTransformState.LocalScale != m_LastTransformState.LocalScale;

			// position

			bool hasAnyPositionChanged = false;

			// Vector3 and Quaternion use Unity's approximate equality, so changes smaller than its
			// tolerance are not reported.
			if (m_CurrentTransformState.WorldPosition != m_LastTransformState.WorldPosition)
			{
				if (WorldPositionChangedEvent != null)
				{
					WorldPositionChangedEvent(
						m_CurrentTransformState.WorldPosition,
						m_LastTransformState.WorldPosition);
				}

				hasWorldTransformChanged = true;
				hasAnyPositionChanged = true;
			}

			if (m_CurrentTransformState.LocalPosition != m_LastTransformState.LocalPosition)
			{
				if (LocalPositionChangedEvent != null)
				{
					LocalPositionChangedEvent(
						m_CurrentTransformState.LocalPosition,
						m_LastTransformState.LocalPosition);
				}

				hasLocalTransformChanged = true;
				hasAnyPositionChanged = true;
			}

			if (hasAnyPositionChanged && PositionChangedEvent != null)
			{
				// Raised once when either the world or the local position differs, and it always
				// carries both pairs. For example, moving a parent changes only the world
				// position, but the local pair is still passed with equal new and old values.
				PositionChangedEvent(
					m_CurrentTransformState.WorldPosition, m_LastTransformState.WorldPosition,
					m_CurrentTransformState.LocalPosition, m_LastTransformState.LocalPosition);
			}

			// rotation

			bool hasAnyRotationChanged = false;

			if (m_CurrentTransformState.WorldRotation != m_LastTransformState.WorldRotation)
			{
				if (WorldRotationChangedEvent != null)
				{
					WorldRotationChangedEvent(
						m_CurrentTransformState.WorldRotation,
						m_LastTransformState.WorldRotation);
				}

				hasWorldTransformChanged = true;
				hasAnyRotationChanged = true;
			}

			if (m_CurrentTransformState.LocalRotation != m_LastTransformState.LocalRotation)
			{
				if (LocalRotationChangedEvent != null)
				{
					LocalRotationChangedEvent(
						m_CurrentTransformState.LocalRotation,
						m_LastTransformState.LocalRotation);
				}

				hasLocalTransformChanged = true;
				hasAnyRotationChanged = true;
			}

			if (hasAnyRotationChanged && RotationChangedEvent != null)
			{
				// Follows the same rule as PositionChangedEvent: raised once when either rotation
				// differs, with both the world and the local pairs passed.
				RotationChangedEvent(
					m_CurrentTransformState.WorldRotation, m_LastTransformState.WorldRotation,
					m_CurrentTransformState.LocalRotation, m_LastTransformState.LocalRotation);
			}

			// scale

			bool hasAnyScaleChanged = false;

			if (m_CurrentTransformState.LocalScale != m_LastTransformState.LocalScale)
			{
				if (LocalScaleChangedEvent != null)
				{
					LocalScaleChangedEvent(
						m_CurrentTransformState.LocalScale,
						m_LastTransformState.LocalScale);
				}

				hasLocalTransformChanged = true;
				hasAnyScaleChanged = true;
			}

			if (hasAnyScaleChanged && ScaleChangedEvent != null)
			{
				// ScaleChangedEvent fires under the same condition and with the same values as
				// LocalScaleChangedEvent, because only local scale is compared.
				ScaleChangedEvent(
					m_CurrentTransformState.LocalScale, m_LastTransformState.LocalScale);
			}

			// whole transform

			if (hasWorldTransformChanged && WorldTransformChangedEvent != null)
			{
				// Scale is passed as LocalScale for both new and old, since the snapshot has no
				// world scale. A change in scale alone leaves hasWorldTransformChanged false, so
				// it never raises this event.
				WorldTransformChangedEvent(
					m_CurrentTransformState.WorldPosition,
					m_CurrentTransformState.WorldRotation,
					m_CurrentTransformState.LocalScale,
					m_LastTransformState.WorldPosition,
					m_LastTransformState.WorldRotation,
					m_LastTransformState.LocalScale);
			}

			if (hasLocalTransformChanged && LocalTransformChangedEvent != null)
			{
				LocalTransformChangedEvent(
					m_CurrentTransformState.LocalPosition,
					m_CurrentTransformState.LocalRotation,
					m_CurrentTransformState.LocalScale,
					m_LastTransformState.LocalPosition,
					m_LastTransformState.LocalRotation,
					m_LastTransformState.LocalScale);
			}

			if ((hasWorldTransformChanged || hasLocalTransformChanged)
				&& TransformChangedEvent != null)
			{
				// Both arguments are the live snapshot objects, which the next Update overwrites
				// in place, so a handler that keeps either reference later sees newer values
				// rather than this frame's.
				TransformChangedEvent(m_CurrentTransformState, m_LastTransformState);
			}
		}

		/// <summary>
		/// Returns true when at least one of the eleven events has a handler. Any event added to
		/// the class must also be added here, or it will not fire when it is the only one
		/// subscribed.
		/// </summary>
		private bool HasSubscribers()
		{
			if (WorldPositionChangedEvent == null && LocalPositionChangedEvent == null && PositionChangedEvent == null
				&& WorldRotationChangedEvent == null && LocalRotationChangedEvent == null && RotationChangedEvent == null
				&& LocalScaleChangedEvent == null && ScaleChangedEvent == null
				&& WorldTransformChangedEvent == null && LocalTransformChangedEvent == null && TransformChangedEvent == null)
			{
				return false;
			}

			return true;
		}
	}
}
