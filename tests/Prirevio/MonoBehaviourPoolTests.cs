/*
 * Tests MonoBehaviourPool with an empty PoolItem component. Get hands out a released instance if
 * there is one and otherwise creates a copy of the prefab under the parent, and Release
 * deactivates an instance for reuse. The third constructor argument makes deactivating an instance
 * release it, and the fourth caps how many released instances are kept.
 */
using System;
using Prirevio.Utilities;
using StandIn;
using UnityEngine;
using Xunit;
using static Tests.Prirevio.TestUtil;
using Pool = Prirevio.Utilities.MonoBehaviourPool<Tests.Prirevio.PoolItem>;

namespace Tests.Prirevio
{
    public class PoolItem : MonoBehaviour
    {
    }

    public class MonoBehaviourPoolTests
    {
        private readonly PoolItem m_Prefab;
        private readonly Transform m_Parent;

        public MonoBehaviourPoolTests()
        {
            Player.Reset();
            GameObject prefab = new GameObject("Item");
            Player.MarkAsset(prefab);
            m_Prefab = prefab.AddComponent<PoolItem>();
            m_Parent = new GameObject("Items").transform;
        }

        [Fact]
        public void ReleasedObjectsAreHiddenAndHandedOutAgain()
        {
            Pool pool = new Pool(m_Prefab, m_Parent, false);
            PoolItem first = pool.Get();
            // With nothing released, each Get makes a new copy under the parent rather than
            // returning the prefab.
            Assert.NotSame(first, pool.Get());
            Assert.True(first.gameObject.activeSelf && first != m_Prefab);
            Assert.Same(m_Parent, first.transform.parent);
            Assert.Same(first, pool.GetFirstActiveObject());

            pool.Release(first);
            Assert.False(first.gameObject.activeSelf);
            Assert.Same(first, pool.Get());
            Assert.True(first.gameObject.activeSelf);
            // Reuse creates nothing, so the parent still holds only the two copies made so far.
            Assert.Equal(2, m_Parent.childCount);

            pool.Release(first);
            // Releasing an instance that is already released throws.
            Assert.Throws<InvalidOperationException>(() => pool.Release(first));
        }

        [Fact]
        public void ReleaseAllReturnsEveryActiveObjectAndDestroysThoseBeyondTheMaximum()
        {
            Pool pool = new Pool(m_Prefab, m_Parent, false);
            PoolItem[] items = { pool.Get(), pool.Get(), pool.Get() };
            pool.ReleaseAll();
            Assert.Null(pool.GetFirstActiveObject());
            Assert.All(items, item => Assert.False(item.gameObject.activeSelf));
            // Three Gets after ReleaseAll reactivate the three released items.
            Array.ForEach(items, item => pool.Get());
            Assert.All(items, item => Assert.True(item.gameObject.activeSelf));

            Pool small = new Pool(m_Prefab, m_Parent, false, 1);
            PoolItem kept = small.Get(), surplus = small.Get();
            // With a maximum of 1 the second release destroys the surplus; Unity destroys objects
            // at the end of the frame, so a frame runs before the destroyed one compares equal to
            // null.
            small.Release(kept);
            small.Release(surplus);
            Player.Frame();
            Assert.True(kept != null && surplus == null);
        }

        [Fact]
        public void ReleasingOrDisablingAPooledObjectReturnsItOnce()
        {
            Pool pool = new Pool(m_Prefab, m_Parent, true);
            PoolItem item = pool.Get();
            // Release also deactivates the object, which with the third argument true would
            // release it again; the two following Gets returning different objects show it entered
            // the pool once.
            pool.Release(pool.Get());
            Assert.NotSame(pool.Get(), pool.Get());

            // Deactivating a handed-out object returns it to the pool by itself.
            item.gameObject.SetActive(false);

            Assert.Same(item, pool.Get());
            Assert.True(item.gameObject.activeSelf);
            // The next Get makes a new object, so item was returned only once.
            Assert.NotSame(item, pool.Get());
        }
    }
}
