/*
 * Reports its own deactivation: when the GameObject is disabled, DisabledEvent is raised with the
 * behaviour stored by SetData, so a listener knows which pooled instance went inactive.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    public class MonoBehaviourPoolable : MonoBehaviour
    {
        public event MonoBehaviourDelegate DisabledEvent = null;

        private MonoBehaviour m_PooledMonoBehaviour = null;

        public void SetData<T>(T pooledMonoBehaviour) where T: MonoBehaviour
        {
            m_PooledMonoBehaviour = pooledMonoBehaviour;
        }

        private void OnDisable()
        {
            if(DisabledEvent != null)
            {
                DisabledEvent(m_PooledMonoBehaviour);
            }
        }
    }
}
