using UnityEngine;

namespace Prirevio.Utilities
{
    /// <summary>
    /// Vector2 PropertyAttribute class for some reason Vector2 min max values (connected) seem to REALLY not like being drawn...
    /// Hence, I've added this quick class
    /// </summary>
    public class MinMaxVector2 : PropertyAttribute
    {
        /// <summary>
        /// Limits used when the property is drawn in the inspector; the class itself does not
        /// enforce min &lt;= max.
        /// </summary>
        public float min;
        public float max;

        public MinMaxVector2(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
