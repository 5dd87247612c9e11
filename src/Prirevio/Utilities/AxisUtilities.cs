/*
 * Converts between single Axis values, bit flags made by shifting 1 left by the axis value, and
 * unit vectors along or against the world X, Y and Z axes. A flag set can be split back into axes
 * with GetAxisFromFlags, which CreateVector3AxisFlags uses to sum a set of axes into one vector.
 * GetFloatFromVector3Axis reads one component of a vector, negated for the inverse axes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Prirevio.Utilities
{
    public static class AxisUtilities
    {
        /// <summary>
        /// Axis values 0 to 5, all six axes, are tested when reading flags.
        /// </summary>
        private static int s_MaxAxisID = 6;

        //------------------------------------------------------------------------------------------------------------------
        // Public
        //------------------------------------------------------------------------------------------------------------------
        public static AxisFlags ConvertAxisToFlag(Axis axis)
        {
            // Each axis gets its own bit: an axis whose value is 2 maps to 1 << 2 = 4, so flags
            // from different axes can be OR-ed without overlapping.
            return (AxisFlags)(1 << (int)axis);
        }
        /// <summary>
        /// Null or empty lists give None; duplicates collapse because OR-ing the same bit twice
        /// changes nothing.
        /// </summary>
        public static AxisFlags ConvertAxisToFlag(List<Axis> axis)
        {
            AxisFlags axisFlags = AxisFlags.None;

            if (axis == null || axis.Count == 0)
            {
                return axisFlags;
            }

            foreach (Axis eachAxis in axis)
            {
                axisFlags |= ConvertAxisToFlag(eachAxis);
            }

            return axisFlags;
        }
        public static List<Axis> GetAxisFromFlags(AxisFlags axisFlags)
        {
            List<Axis> axisList = new List<Axis>();

            // Only the first six bit positions are tested, so any higher bits in axisFlags are
            // dropped; the list comes back in ascending axis value.
            for (int i = 0; i < s_MaxAxisID; ++i)
            {
                AxisFlags flag = ConvertAxisToFlag((Axis)i);
                // flag holds a single bit, so this is true exactly when that bit is set in
                // axisFlags.
                if ((axisFlags & flag) == flag)
                {
                    axisList.Add((Axis)i);
                }
            }

            return axisList;
        }

        //------------------------------------------------------------------------------------------------------------------
        // Vector3
        //------------------------------------------------------------------------------------------------------------------
        public static Vector3 CreateVector3Axis(Axis axis)
        {
            Vector3 vec3Axis = Vector3.zero;

            switch (axis)
            {
                case Axis.X:
                    vec3Axis = new Vector3(1.0f, 0.0f, 0.0f);
                    break;
                case Axis.Y:
                    vec3Axis = new Vector3(0.0f, 1.0f, 0.0f);
                    break;
                case Axis.Z:
                    vec3Axis = new Vector3(0.0f, 0.0f, 1.0f);
                    break;
                case Axis.InverseX:
                    vec3Axis = new Vector3(-1.0f, 0.0f, 0.0f);
                    break;
                case Axis.InverseY:
                    vec3Axis = new Vector3(0.0f, -1.0f, 0.0f);
                    break;
                case Axis.InverseZ:
                    vec3Axis = new Vector3(0.0f, 0.0f, -1.0f);
                    break;

                // Any value outside the six named axes yields Vector3.zero.
                default:
                break;
            }

            return vec3Axis;
        }
        public static Vector3 CreateVector3AxisFlags(AxisFlags axisFlags)
        {
            Vector3 vec3 = Vector3.zero;

            List<Axis> axisList = GetAxisFromFlags(axisFlags);

            if (axisList == null || axisList.Count == 0)
            {
                return vec3;
            }

            foreach (Axis axis in axisList)
            {
                // Unit vectors are summed, not normalized: X with Y gives (1, 1, 0), while X with
                // InverseX cancels to zero.
                vec3 += CreateVector3Axis(axis);
            }

            return vec3;
        }

        public static float GetFloatFromVector3Axis(Axis axis, Vector3 vec)
        {
            float value = 0.0f;

            switch (axis)
            {
                case Axis.X:
                    value = vec.x;
                    break;
                case Axis.Y:
                    value = vec.y;
                    break;
                case Axis.Z:
                    value = vec.z;
                    break;

                case Axis.InverseX:
                    value = vec.x * -1.0f;
                    break;
                case Axis.InverseY:
                    value = vec.y * -1.0f;
                    break;
                case Axis.InverseZ:
                    value = vec.z * -1.0f;
                    break;

                // Values outside the six named axes return 0.
                default:
                break;
            }
            return value;
        }
    }
}
