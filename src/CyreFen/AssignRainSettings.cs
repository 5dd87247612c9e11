/*
 * Drives the rain particles, the painter's random radius range and an intensity sound from the
 * scenario's normalized rain strength. It listens to the scenario manager's strength event and
 * also applies the current strength on Start, mapping every value through the scenario data's
 * getters. A strength of zero or below only stops the particles and leaves the radius range and
 * sound band untouched.
 */
using PaintCore;
using PaintIn3D;
using UnityEngine;

namespace CyreFen
{
	public class AssignRainSettings : MonoBehaviour
	{
		[Header( "References" )]
		[SerializeField] private ParticleSystem m_PartcileSystem;
		[SerializeField] private CwPaintDecal m_Painter;
		private CwModifyRadiusRandom m_ModifyRadiusRandom;
		[Header( "Audio" )]
		[SerializeField] private AK.Wwise.Event[] m_Rain_IntensityPlayEvents;
		private float m_CurrentRainAmount;
		private int m_LastIntensity = -999;

		/// <summary>
		/// Maps the stored strength to a band index from -1 to RainIntensities - 1: with 4
		/// intensities, 0 gives ceil(0) - 1 = -1, 0.26 gives ceil(1.04) - 1 = 1, and 1 gives 3.
		/// </summary>
		public int CurrentRainIntensity
		{
			get
			{
				int rainIntensities = ScenarioManager.Instance.ScenarioData.RainIntensities;
				return Mathf.CeilToInt( Mathf.Clamp01( m_CurrentRainAmount ) * rainIntensities ) - 1;
			}
		}

		#region Unity Methods
		void Awake()
		{
			// Holds the painter's first CwModifyRadiusRandom modifier; the as cast gives null when
			// none is present.
			m_ModifyRadiusRandom = m_Painter.Modifiers.Instances.Find( ( modifier ) => modifier is CwModifyRadiusRandom ) as CwModifyRadiusRandom;
		}

		void Start()
		{
			ScenarioManager.Instance.onRainStrengthChangedEvent.AddListener( OnRainAmountChanged );
			OnRainAmountChanged( ScenarioManager.Instance.RainStrengthNormalized );
			// Records the starting band, so a later change posts a sound only when it reaches a
			// different band.
			m_LastIntensity = CurrentRainIntensity;
		}

		void OnDestroy()
		{
			ScenarioManager.Instance.onRainStrengthChangedEvent.RemoveListener( OnRainAmountChanged );
		}
		#endregion Unity Methods

		#region Private Methods
		void SetRainAmountSettings( float normalizedRainAmount )
		{
			if ( ScenarioManager.Instance == null || m_PartcileSystem == null )
			{
				return;
			}
			AssignRainAmount( normalizedRainAmount );
			this.m_CurrentRainAmount = normalizedRainAmount;
		}

		void AssignRainAmount( float normalizedRainAmount )
		{
			this.m_CurrentRainAmount = normalizedRainAmount;
			// Written as a negated comparison, this also treats NaN as no rain.
			if ( !( normalizedRainAmount > 0 ) )
			{
				m_PartcileSystem.Emit( 0 );
				m_PartcileSystem.Stop();
				return;
			}
			if ( !m_PartcileSystem.isPlaying )
			{
				m_PartcileSystem.Play();
			}
			ParticleSystem.EmissionModule emissionModule = m_PartcileSystem.emission;
			emissionModule.rateOverTime =
				ScenarioManager.Instance.ScenarioData.GetRainAmount( normalizedRainAmount );
			ParticleSystem.VelocityOverLifetimeModule velocityLifetimeModule = m_PartcileSystem.velocityOverLifetime;
			velocityLifetimeModule.speedModifier =
				ScenarioManager.Instance.ScenarioData.GetRainSpeed( normalizedRainAmount );
			m_ModifyRadiusRandom.Min =
				ScenarioManager.Instance.ScenarioData.GetMinimumRainRadius( normalizedRainAmount );
			m_ModifyRadiusRandom.Max =
				ScenarioManager.Instance.ScenarioData.GetMaximumRainRadius( normalizedRainAmount );

			// The sound is posted only when the strength crosses into another intensity band.
			int currentIntensity = CurrentRainIntensity;
			if ( currentIntensity == m_LastIntensity )
			{
				return;
			}
			m_LastIntensity = currentIntensity;

			// Play rain intensity sound
			if ( CurrentRainIntensity >= 0 && CurrentRainIntensity < m_Rain_IntensityPlayEvents.Length )
			{
				GameManager.Instance.AudioManager.PlaySFX( m_Rain_IntensityPlayEvents[ CurrentRainIntensity ].Id, null );
			}
		}

		void OnRainAmountChanged( float rainAmount ) => SetRainAmountSettings( rainAmount );
		#endregion Private Methods
	}
}
