/*
 * Exposes a MonoBehaviourPool through the Inspector. The prefab and pool settings are serialized.
 * Awake builds the pool so that new instances are parented under this object, and Get and Release
 * pass straight through to it.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    public class MonoBehaviourPoolGameObject : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private MonoBehaviour m_Prefab = null;
        /// <summary>
        /// These defaults are read from the pool's public static fields when this component is
        /// created; values set in the Inspector then replace them.
        /// </summary>
        [SerializeField] private int m_DefaultCapacity = MonoBehaviourPool<MonoBehaviour>.POOL_DEFAULT_CAPACITY;
        [SerializeField] private int m_MaxSize = MonoBehaviourPool<MonoBehaviour>.POOL_DEFAULT_MAX_SIZE;
        [SerializeField] private bool m_PerformCollectionChecks = MonoBehaviourPool<MonoBehaviour>.POOL_DEFAULT_COLLECTION_CHECKS;
        [SerializeField] private bool m_ReleaseOnDisable = MonoBehaviourPool<MonoBehaviour>.POOL_DEFAULT_RELEASE_ON_DISABLE;

        private MonoBehaviourPool<MonoBehaviour> m_Pool;

        private void Awake()
        {
            m_Pool = new MonoBehaviourPool<MonoBehaviour>(m_Prefab, transform, m_ReleaseOnDisable, m_MaxSize, m_DefaultCapacity, m_PerformCollectionChecks);
        }

        public MonoBehaviour Get()
        {
            // Before Awake has run there is no pool, so Get returns null and Release does nothing.
            if (m_Pool == null)
                return null;

            return m_Pool.Get();
        }

        public void Release(MonoBehaviour poolableObject)
        {
            if (m_Pool == null)
                return;

            m_Pool.Release(poolableObject);
        }
    }
}
