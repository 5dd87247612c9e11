/*
 * Keeps reusable instances of a prefab in Unity's ObjectPool and tracks which ones are handed out.
 * Get either reuses an inactive instance or instantiates one under the parent, then OnTakeFromPool
 * activates it and records it. Release runs OnReturnedToPool, which drops the instance from the
 * active set and deactivates it. The prefab, parent and release-on-disable flag are set before
 * CreatePool, and instances are only created when first needed, so the prefab must be in place
 * before the first Get. With release-on-disable, each instance carries a MonoBehaviourPoolable, so
 * deactivating it from anywhere also returns it to the pool.
 */
using UnityEngine;
using UnityEngine.Pool;
using System.Collections.Generic;
using System.Linq;

namespace Prirevio.Utilities
{
    public class MonoBehaviourPool<T> where T : MonoBehaviour
    {
        /// <summary>
        /// These are mutable statics, so a change affects every pool built afterwards, including
        /// the serialized defaults of MonoBehaviourPoolGameObject.
        /// </summary>
        public static int POOL_DEFAULT_CAPACITY = 10;
        public static int POOL_DEFAULT_MAX_SIZE = 10000;
        public static bool POOL_DEFAULT_COLLECTION_CHECKS = true;
        public static bool POOL_DEFAULT_RELEASE_ON_DISABLE = true;

        private IObjectPool<T> m_Pool = null;
        private T m_Prefab = null;
        private Transform m_Parent = null;
        /// <summary>
        /// Holds the instances currently handed out. ObjectPool keeps only the inactive ones, so
        /// this set is what ReleaseAll, GetFirstActiveObject and the disable handler consult.
        /// </summary>
        private HashSet<T> m_ActiveObjects = null;

        private bool m_ReleaseOnDisable = POOL_DEFAULT_RELEASE_ON_DISABLE;

        /// <summary>
        /// Builds a pool with no prefab. SetPrefab has to be called before Get, or CreatePooledItem
        /// logs an error and Get returns null.
        /// </summary>
        public MonoBehaviourPool()
        {
            CreatePool(POOL_DEFAULT_MAX_SIZE, POOL_DEFAULT_CAPACITY, POOL_DEFAULT_COLLECTION_CHECKS);
        }

        public MonoBehaviourPool(T prefab)
        {
            SetPrefab(prefab);
            CreatePool(POOL_DEFAULT_MAX_SIZE, POOL_DEFAULT_CAPACITY, POOL_DEFAULT_COLLECTION_CHECKS);
        }

        public MonoBehaviourPool(T prefab, Transform parent)
        {
            SetPrefab(prefab);
            SetParent(parent);
            CreatePool(POOL_DEFAULT_MAX_SIZE, POOL_DEFAULT_CAPACITY, POOL_DEFAULT_COLLECTION_CHECKS);
        }

        public MonoBehaviourPool(T prefab, Transform parent, bool releaseOnDisable)
        {
            SetPrefab(prefab);
            SetParent(parent);
            SetReleaseOnDisable(releaseOnDisable);
            CreatePool(POOL_DEFAULT_MAX_SIZE, POOL_DEFAULT_CAPACITY, POOL_DEFAULT_COLLECTION_CHECKS);
        }

        public MonoBehaviourPool(T prefab, Transform parent, bool releaseOnDisable, int maxSize)
        {
            SetPrefab(prefab);
            SetParent(parent);
            SetReleaseOnDisable(releaseOnDisable);
            CreatePool(maxSize, POOL_DEFAULT_CAPACITY, POOL_DEFAULT_COLLECTION_CHECKS);
        }

        public MonoBehaviourPool(T prefab, Transform parent, bool releaseOnDisable, int maxSize, int defaultCapacity)
        {
            SetPrefab(prefab);
            SetParent(parent);
            SetReleaseOnDisable(releaseOnDisable);
            CreatePool(maxSize, defaultCapacity, POOL_DEFAULT_COLLECTION_CHECKS);
        }

        public MonoBehaviourPool(T prefab, Transform parent, bool releaseOnDisable, int maxSize, int defaultCapacity, bool performCollectionChecks)
        {
            SetPrefab(prefab);
            SetParent(parent);
            SetReleaseOnDisable(releaseOnDisable);
            CreatePool(maxSize, defaultCapacity, performCollectionChecks);
        }

        public T Get()
        {
            if (m_Pool == null)
                return null;

            return m_Pool.Get();
        }

        public void Release(T poolableObject)
        {
            if (m_Pool == null)
                return;

            // With collection checks on, ObjectPool throws if the object is already in the pool.
            // Once the pool holds maxSize inactive items, further released objects go to
            // OnDestroyPoolObject instead of being kept.
            m_Pool.Release(poolableObject);
        }

        public void ReleaseAll()
        {
            if (m_Pool == null || m_ActiveObjects == null || m_ActiveObjects.Count == 0)
                return;

            // Release removes each object from m_ActiveObjects, so the loop walks a copy rather
            // than the set it changes.
            HashSet<T> copy = new HashSet<T>(m_ActiveObjects);
            foreach (T obj in copy)
            {
                Release(obj);
            }
        }

        public void Clear()
        {
            // ObjectPool.Clear destroys the inactive instances through OnDestroyPoolObject.
            // Handed-out instances stay alive but are no longer tracked, so disabling them later
            // does not release them.
            if (m_Pool != null)
                m_Pool.Clear();

            if (m_ActiveObjects != null)
                m_ActiveObjects.Clear();
        }

        public T GetFirstActiveObject()
        {
            if (m_ActiveObjects == null)
                return null;

            // Null when no object is handed out.
            return m_ActiveObjects.FirstOrDefault();
        }

        public void SetPrefab(T prefab)
        {
            m_Prefab = prefab;
        }

        /// <summary>
        /// Only instances created after this call are parented here; existing ones are not moved.
        /// </summary>
        public void SetParent(Transform parent)
        {
            m_Parent = parent;
        }

        private void SetReleaseOnDisable(bool releaseOnDisable)
        {
            m_ReleaseOnDisable = releaseOnDisable;
        }

        private void CreatePool(int maxSize, int defaultCapacity, bool performCollectionChecks)
        {
            // maxSize caps how many inactive instances are kept, not how many can be handed out;
            // defaultCapacity sizes the pool's internal storage.
            m_Pool = new ObjectPool<T>(CreatePooledItem, OnTakeFromPool, OnReturnedToPool, OnDestroyPoolObject, performCollectionChecks, defaultCapacity, maxSize);
            m_ActiveObjects = new HashSet<T>();
        }

        private T CreatePooledItem()
        {
            if (m_Prefab == null)
            {
                Debug.LogError("Trying to create a pool item but the prefab is undefined!");
                return null;
            }

            T obj = GameObject.Instantiate(m_Prefab, m_Parent);
            if (m_ReleaseOnDisable)
            {
                MonoBehaviourPoolable poolableBehaviour = obj.gameObject.AddComponent<MonoBehaviourPoolable>();
                poolableBehaviour.SetData(obj);
                poolableBehaviour.DisabledEvent += OnPoolableDisabled;
            }

            return obj;
        }

        private void OnDestroyPoolObject(T poolableObject)
        {
            if (m_ReleaseOnDisable)
            {
                MonoBehaviourPoolable poolableBehaviour = poolableObject.GetComponent<MonoBehaviourPoolable>();
                if (poolableBehaviour != null)
                {
                    // The handler is unsubscribed before the GameObject is destroyed, so the
                    // poolable component no longer points back at this pool.
                    poolableBehaviour.DisabledEvent -= OnPoolableDisabled;
                }
            }

            GameObject.Destroy(poolableObject.gameObject);
        }

        private void OnTakeFromPool(T poolableObject)
        {
            // Without a prefab nothing was created, and Get hands out the null.
            if (poolableObject == null)
                return;

            poolableObject.gameObject.SetActive(true);

            if (m_ActiveObjects != null)
                m_ActiveObjects.Add(poolableObject);
        }

        private void OnReturnedToPool(T poolableObject)
        {
            // Untracked before the deactivation, so the OnPoolableDisabled it fires does not
            // release the object a second time.
            if (m_ActiveObjects != null)
                m_ActiveObjects.Remove(poolableObject);

            poolableObject.gameObject.SetActive(false);
        }

        private void OnPoolableDisabled(MonoBehaviour monoBehaviour)
        {
            // The Contains check makes a disable that came from Release, or one of an untracked
            // object, do nothing. The cast gives null for another type, and null is never tracked.
            if (m_ReleaseOnDisable && m_ActiveObjects.Contains(monoBehaviour as T))
            {
                Release(monoBehaviour as T);
            }
        }
    }
}
