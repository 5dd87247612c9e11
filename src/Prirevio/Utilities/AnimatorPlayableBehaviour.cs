/*
 * On the first frame it has an Animator binding, picks one configured animator variable at random,
 * weighted by each entry's chance, and writes a value for it to the Animator. A non-serialized
 * flag then blocks every later frame, and nothing here clears it, so each behaviour instance
 * writes at most once. Integer and float entries get a random value between min and max, rounded
 * to the nearest step. Trigger and boolean entries depend only on whether max is above zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Prirevio.Utilities
{
    [Serializable]
    public class AnimatorPlayableBehaviour : PlayableBehaviour
    {
        /// <summary>
        /// One weighted candidate; which of its fields a pick uses depends on VariableType, as the
        /// switch in ProcessFrame shows.
        /// </summary>
        [Serializable]
        public class AnimatorVariable
        {
            public enum AnimatorVariableType
            {
                None,
                Trigger,
                Boolean,
                Integer,
                Float
            }

            [SerializeField]
            private AnimatorVariableType m_VariableType;
            [SerializeField]
            private string m_VariableName = string.Empty;
            [SerializeField]
            private float m_MinValue;
            /// <summary>
            /// For Trigger and Boolean entries only whether this is above zero matters: above zero
            /// sets the trigger or true, otherwise it resets the trigger or sets false.
            /// </summary>
            [SerializeField]
            private float m_MaxValue = 1f;
            /// <summary>
            /// Values snap to multiples of this counted from zero, not from MinValue; zero or
            /// negative turns snapping off.
            /// </summary>
            [SerializeField]
            private float m_StepSize = 1f;
            /// <summary>
            /// Relative weight among the list's entries, not a probability: weights 1 and 3 give
            /// picks of about 25% and 75%.
            /// </summary>
            [SerializeField]
            private float m_Chance = 1f;

            public AnimatorVariableType VariableType { get { return this.m_VariableType; } }
            public string VariableName { get { return this.m_VariableName; } }
            public float MinValue { get { return this.m_MinValue; } }
            public float MaxValue { get { return this.m_MaxValue; } }
            public float StepSize { get { return this.m_StepSize; } }
            public float Chance { get { return this.m_Chance; } }
        }

        [SerializeField]
        private List<AnimatorVariable> m_AnimatorVariables;

        private AnimatorVariable m_CurrentAnimatorVariable;
        /// <summary>
        /// Set before the pick, so the behaviour writes at most once even when no entry ends up
        /// applied.
        /// </summary>
        [NonSerialized]
        private bool m_HasChangedVariables = false;
        [NonSerialized]
        private Animator m_Animator;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (this.m_HasChangedVariables || (this.m_AnimatorVariables == null))
            {
                return;
            }

            // A missing binding returns before the flag is set, so the pick waits for a frame that
            // has an Animator.
            this.m_Animator = playerData as Animator;
            if (this.m_Animator == null)
            {
                return;
            }

            this.m_HasChangedVariables = true;

            // First calculate all Total Chance.
            float totalChance = 0f;
            foreach (AnimatorVariable animatorVariable in this.m_AnimatorVariables)
            {
                if (animatorVariable != null)
                {
                    totalChance += animatorVariable.Chance;
                }
            }

            // Get a random value based off of all Total Chance.
            System.Random random = new System.Random();
            float randomValue = (float)random.NextDouble() * totalChance;

            // Determine which animator variable to apply.
            float currentChanceValue = 0f;
            foreach (AnimatorVariable animatorVariable in this.m_AnimatorVariables)
            {
                if (animatorVariable != null)
                {
                    // Walks cumulative weights: with chances 1 and 3 the total is 4, and a random
                    // 2.5 fails 2.5 <= 1, then passes 2.5 <= 4, choosing the second entry. With
                    // every chance at zero the value is 0 and the first non-null entry wins.
                    if (randomValue <= (currentChanceValue + animatorVariable.Chance))
                    {
                        this.m_CurrentAnimatorVariable = animatorVariable;
                        break;
                    }
                    else
                    {
                        currentChanceValue += animatorVariable.Chance;
                    }
                }
            }

            // Reached, for example, when the list is empty or holds only nulls.
            if (this.m_CurrentAnimatorVariable == null)
            {
                return;
            }

            // Determine random value usable for the Animator Variable.
            float animatorVariableValue = this.m_CurrentAnimatorVariable.MinValue;
            // When min equals max the value stays MinValue and is neither randomized nor snapped.
            if (this.m_CurrentAnimatorVariable.MinValue != this.m_CurrentAnimatorVariable.MaxValue)
            {
                // Min / Max scenario.
                animatorVariableValue = this.m_CurrentAnimatorVariable.MinValue + (float)random.NextDouble() * (this.m_CurrentAnimatorVariable.MaxValue - this.m_CurrentAnimatorVariable.MinValue);

                if (this.m_CurrentAnimatorVariable.StepSize > 0f)
                {
                    // Round to StepSize.
                    float stepValue = animatorVariableValue / this.m_CurrentAnimatorVariable.StepSize;
                    float flooredStepValue = Mathf.Floor(stepValue);
                    float stepDecimal = stepValue - flooredStepValue;
                    // Rounds half up: min 0, max 10, step 2 and a raw 6.9 give 3.45 steps, floored
                    // to 3 with remainder 0.45, so the result is 6.
                    if (stepDecimal >= 0.5)
                    {
                        flooredStepValue += 1f;
                    }

                    animatorVariableValue = flooredStepValue * this.m_CurrentAnimatorVariable.StepSize;
                }
            }

            switch (this.m_CurrentAnimatorVariable.VariableType)
            {
                case AnimatorVariable.AnimatorVariableType.Trigger:
                    if (this.m_CurrentAnimatorVariable.MaxValue > 0f)
                    {
                        this.m_Animator.SetTrigger(this.m_CurrentAnimatorVariable.VariableName);
                    }
                    else
                    {
                        this.m_Animator.ResetTrigger(this.m_CurrentAnimatorVariable.VariableName);
                    }
                    break;

                case AnimatorVariable.AnimatorVariableType.Boolean:
                    this.m_Animator.SetBool(this.m_CurrentAnimatorVariable.VariableName, this.m_CurrentAnimatorVariable.MaxValue > 0f);
                    break;

                case AnimatorVariable.AnimatorVariableType.Integer:
                    // The cast truncates toward zero, so with a step below 1 a value of 2.7
                    // becomes 2.
                    this.m_Animator.SetInteger(this.m_CurrentAnimatorVariable.VariableName, (int)animatorVariableValue);
                    break;

                case AnimatorVariable.AnimatorVariableType.Float:
                    this.m_Animator.SetFloat(this.m_CurrentAnimatorVariable.VariableName, animatorVariableValue);
                    break;
                // None writes nothing, yet the flag already blocks later attempts.
                default:
                    return;
            }
        }
    }
}
