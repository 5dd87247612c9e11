using PaintCore;
using PaintIn3D;
using UnityEngine;
using UnityEngine.Events;
using CW.Common;
using static CW.Common.CwInput;
using Debug = UnityEngine.Debug;

namespace CyreFen
{
	/// <summary>
	/// Coordinator component that enables only one paint input controller at a time to prevent
	/// conflicts between pen, mouse, and touch input.
	/// 
	/// This handles device switching by checking for activity every frame and possibly enabling/disabling
	/// controllers accordingly, to ensure only one is active at any given time.
	/// 
	/// It uses the following controller components on the same GameObject, where present:
	///     * PaintCore.CwPointerPen component
	///     * PaintCore.CwPointerMouse component
	///     * PaintCore.CwPointerTouch component
	/// </summary>
	public class PaintInputCoordinator : MonoBehaviour
	{
		public enum InputDevice
		{
			None,
			Pen,
			Mouse,
			Touch
		}

		#region Inspector Settings
		[Header("Switching Settings")]
		[SerializeField]
		private float m_ActivityThreshold = 1.0f;

		[SerializeField]
		private float m_InactivityTimeout = 2.0f;

		[Header("Priority")]
		[SerializeField]
		private bool m_PrioritizePenOverMouse = true;

		[Header("Debug")]
		[SerializeField]
		private bool m_ShowDebugLogs = false;
		#endregion Inspector Settings

		#region Private Fields
		private InputDevice m_CurrentDevice = InputDevice.None;
		private float m_CurrentDeviceLastActivityTime;
		private InputDevice m_PendingDevice = InputDevice.None;
		private float m_PendingDeviceFirstActivityTime;

		private CwPointerPen m_PointerPen;
		private CwPointerMouse m_PointerMouse;
		private CwPointerTouch m_PointerTouch;
		#endregion Private Fields

		#region Unity Callbacks
		private void Awake()
		{
			// Get references to the controller components on this GameObject
			m_PointerPen = GetComponent<CwPointerPen>();
			m_PointerMouse = GetComponent<CwPointerMouse>();
			m_PointerTouch = GetComponent<CwPointerTouch>();
		}

		private void Update()
		{
			DetectAndCoordinateInput();
		}
		#endregion Unity Callbacks

		#region Public Methods
		/// <summary>
		/// Returns the currently active input device.
		/// </summary>
		public InputDevice CurrentDevice => m_CurrentDevice;

		/// <summary>
		/// Returns true if pen input is currently active.
		/// </summary>
		public bool IsPenActive => m_CurrentDevice == InputDevice.Pen;

		/// <summary>
		/// Returns true if mouse input is currently active.
		/// </summary>
		public bool IsMouseActive => m_CurrentDevice == InputDevice.Mouse;

		/// <summary>
		/// Returns true if touch input is currently active.
		/// </summary>
		public bool IsTouchActive => m_CurrentDevice == InputDevice.Touch;

		/// <summary>
		/// Forces a switch to use pen input exclusively.
		/// </summary>
		[ContextMenu("Force Switch to Pen")]
		public void ForceSwitchToPen()
		{
			SwitchToDevice( InputDevice.Pen );
		}

		/// <summary>
		/// Forces a switch to use mouse input exclusively.
		/// </summary>
		[ContextMenu("Force Switch to Mouse")]
		public void ForceSwitchToMouse()
		{
			SwitchToDevice( InputDevice.Mouse );
		}

		/// <summary>
		/// Forces a switch to use touch input exclusively.
		/// </summary>
		[ContextMenu("Force Switch to Touch")]
		public void ForceSwitchToTouch()
		{
			SwitchToDevice( InputDevice.Touch );
		}
		#endregion Public Methods

		#region Private Methods
		private void DetectAndCoordinateInput()
		{
			// Check each device for activity
			bool penActive = IsPenBeingUsed();
			bool mouseActive = IsMouseBeingUsed();
			bool touchActive = IsTouchBeingUsed();

			// Determine target device based on priority
			InputDevice targetDevice = InputDevice.None;
			// With pen priority the order is pen, touch, mouse; without it pen comes last.
			if ( m_PrioritizePenOverMouse && penActive )
			{
				targetDevice = InputDevice.Pen;
			}
			else if ( touchActive )
			{
				targetDevice = InputDevice.Touch;
			}
			else if ( mouseActive )
			{
				targetDevice = InputDevice.Mouse;
			}
			else if ( penActive )
			{
				targetDevice = InputDevice.Pen;
			}

			// If current device is still active, update the timestamp
			if ( targetDevice == m_CurrentDevice && m_CurrentDevice != InputDevice.None )
			{
				m_CurrentDeviceLastActivityTime = Time.realtimeSinceStartup;
			}

			// Check if we need to switch devices
			if ( targetDevice != InputDevice.None && targetDevice != m_CurrentDevice )
			{
				// New device detected, start tracking if not already
				if ( targetDevice != m_PendingDevice )
				{
					m_PendingDevice = targetDevice;
					m_PendingDeviceFirstActivityTime = Time.realtimeSinceStartup;
					if ( m_ShowDebugLogs )
					{
						Debug.Log( $"[PaintInputCoordinator] Detected {targetDevice} activity, waiting {m_ActivityThreshold}s before switching..." );
					}
				}

				// Check if enough time has passed to confirm the new device
				float timeSinceCurrentActivity = Time.realtimeSinceStartup - m_CurrentDeviceLastActivityTime;
				// With no current device only the activity threshold applies.
				bool currentDeviceTimedOut = m_CurrentDevice == InputDevice.None || timeSinceCurrentActivity >= m_InactivityTimeout;

				float timeSinceNewActivity = Time.realtimeSinceStartup - m_PendingDeviceFirstActivityTime;
				bool newDeviceConfirmed = timeSinceNewActivity >= m_ActivityThreshold;

				if ( currentDeviceTimedOut && newDeviceConfirmed )
				{
					SwitchToDevice( targetDevice );
				}
			}
			else if ( targetDevice == InputDevice.None && m_PendingDevice != InputDevice.None )
			{
				// All input stopped, clear pending
				m_PendingDevice = InputDevice.None;
			}

			// Apply device state
			ApplyDeviceState();
		}

		private void SwitchToDevice( InputDevice newDevice )
		{
			if ( m_ShowDebugLogs )
			{
				Debug.Log( $"[PaintInputCoordinator] Switching from {m_CurrentDevice} to {newDevice}" );
			}

			m_CurrentDevice = newDevice;
			m_CurrentDeviceLastActivityTime = Time.realtimeSinceStartup;
			m_PendingDevice = InputDevice.None;
		}

		private void ApplyDeviceState()
		{
			// Enable only the component for the current device
			if ( m_PointerPen != null )
			{
				// Disabled pointers send no paint input, which keeps devices from painting
				// together; with no device chosen all are disabled.
				m_PointerPen.enabled = ( m_CurrentDevice == InputDevice.Pen );
			}

			if ( m_PointerMouse != null )
			{
				m_PointerMouse.enabled = ( m_CurrentDevice == InputDevice.Mouse );
			}

			if ( m_PointerTouch != null )
			{
				m_PointerTouch.enabled = ( m_CurrentDevice == InputDevice.Touch );
			}
		}

		private bool IsPenBeingUsed()
		{
			if ( m_PointerPen == null )
			{
				return false;
			}

			return CwPointerPen.IsPenCurrentlyActive();
		}

		private bool IsMouseBeingUsed()
		{
			if ( m_PointerMouse == null || !CwInput.GetMouseExists() )
			{
				return false;
			}

			return m_PointerMouse.GetKeyHeld();
		}

		private bool IsTouchBeingUsed()
		{
			if ( m_PointerTouch == null )
			{
				return false;
			}

			// Check if there's any active touch
			return CwInput.GetTouchCount() > 0;
		}
		#endregion Private Methods
	}
}
