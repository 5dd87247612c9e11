/*
 * Broadcasts screen shake requests. Each Shake call builds a fresh ScreenShakeData and raises
 * ScreenShakeEvent, leaving the actual shaking to whoever subscribes. A field left null means that
 * setting was not given, and the subscriber picks its own value. Without subscribers the request
 * is dropped.
 */
using UnityEngine;
using DG.Tweening;

namespace Prirevio.Utilities
{
	/// <summary>
	/// Static class that allows you to shake the screen with several different parameters, you can set whatever you want to set and the rest will be as defined defaults
	/// </summary>
	public static class ScreenShake
	{
		public delegate void ScreenShakeDelegate(ScreenShakeData screenShakeData);
		public static event ScreenShakeDelegate ScreenShakeEvent;

		public class ScreenShakeData
		{
			public const float RANDOMNESS_MIN = 0f;
			public const float RANDOMNESS_MAX = 180f;

			private float? m_Duration = null;
			private float? m_Strength = null;
			private int? m_Vibrato = null;
			private float? m_Randomness = null;
			private bool? m_Snapping = null;
			private bool? m_FadeOut = null;
			private ShakeRandomnessMode? m_ShakeRandomnessMode = null;
			public float? Duration { get => m_Duration; set => m_Duration = value; }
			public float? Strength { get => m_Strength; set => m_Strength = value; }
			public int? Vibrato { get => m_Vibrato; set => m_Vibrato = value; }
			/// <summary>
			/// Values are clamped to 0..180, so 200 is stored as 180 and -5 as 0; null stays null.
			/// </summary>
			public float? Randomness { get { return m_Randomness; } set { m_Randomness = value.HasValue ? Mathf.Clamp(value.Value, RANDOMNESS_MIN, RANDOMNESS_MAX) : value; } }
			public bool? Snapping { get => m_Snapping; set => m_Snapping = value; }
			public bool? FadeOut { get => m_FadeOut; set => m_FadeOut = value; }
			/// <summary>
			/// There is no setter and SetDefaults assigns null, so this stays null.
			/// </summary>
			public ShakeRandomnessMode? ShakeRandomnessMode { get => m_ShakeRandomnessMode; }

			public ScreenShakeData()
			{
				SetDefaults();
			}

			public ScreenShakeData(float duration)
			{
				SetDefaults();

				m_Duration = duration;
			}

			public ScreenShakeData(float duration, float strength)
			{
				SetDefaults();

				m_Duration = duration;
				m_Strength = strength;
			}

			private void SetDefaults()
			{
				m_Duration = null;
				m_Strength = null;
				m_Vibrato = null;
				m_Randomness = null;
				m_Snapping = null;
				m_FadeOut = null;
				m_ShakeRandomnessMode = null;
			}
		}

		/// <summary>
		/// Raises the event with every setting null.
		/// </summary>
		public static void Shake()
        {
			if (ScreenShakeEvent != null)
				ScreenShakeEvent(new ScreenShakeData());
		}

		public static void Shake(float duration)
        {
			// A duration at or below zero drops the request instead of raising the event.
			if (duration <= 0)
				return;

			if (ScreenShakeEvent != null)
				ScreenShakeEvent(new ScreenShakeData(duration));
		}

		public static void Shake(float duration, float strength)
        {
			// Either value at or below zero drops the request.
			if (duration <= 0 || strength <= 0)
				return;

			if (ScreenShakeEvent != null)
				ScreenShakeEvent(new ScreenShakeData(duration, strength));
		}
	}
}
