/*
 * Checks Prirevio utility components through frame-by-frame simulation: screen shake limited to
 * chosen axes, transform change events carrying new and old values, click and double-click
 * detection, nullable boolean conversion, a physics particle's flight and replay, and setting the
 * cursor from CursorData. Each test builds its objects, advances time with Player.Frame or
 * Player.RunFor, and asserts on positions or on the order of entries in m_Log.
 */
using System.Collections.Generic;
using Prirevio.Utilities;
using StandIn;
using UnityEngine;
using Xunit;
using static Tests.Prirevio.TestUtil;

namespace Tests.Prirevio
{
    public class UtilityComponentTests
    {
        /// <summary>
        /// Holds raised events in order. It is empty at the start of each test because xUnit builds
        /// one instance per test.
        /// </summary>
        private readonly List<string> m_Log = new List<string>();

        public UtilityComponentTests()
        {
            Player.Reset();
        }

        [Fact]
        public void AShakeMovesTheListenerOnItsAxesAndEndsWhereItStarted()
        {
            Vector3 start = new Vector3(1f, 2f, 3f);
            GameObject go = Inactive("Camera");
            go.transform.position = start;
            // Only X and inverted Z are enabled, so the y position must never move.
            Set(go.AddComponent<ScreenShakeListener>(), "m_Axis", AxisFlags.X | AxisFlags.InverseZ);
            go.SetActive(true);
            // Neither call, each with a zero argument, may move the listener once a frame has run.
            ScreenShake.Shake(0f);
            ScreenShake.Shake(1f, 0f);
            Player.Frame();
            Assert.Equal(start, go.transform.position);
            bool movedX = false, movedZ = false;

            for (int i = 0; i < 20; i++)
            {
                // Renews the shake at frames 0 and 10 of the 20-frame loop.
                if (i % 10 == 0)
                {
                    ScreenShake.Shake(0.5f, 2f);
                }
                Player.Frame();
                // These flags only need to flip once across all frames, since a shake can cross
                // the start value on any single frame.
                movedX |= go.transform.position.x != start.x;
                movedZ |= go.transform.position.z != start.z;
                Assert.Equal(start.y, go.transform.position.y);
            }
            // Once the extra 0.5 s has run, the listener must be back near where it started.
            Player.RunFor(0.5f);

            Assert.True(movedX && movedZ);
            Near(start, go.transform.position);
        }

        [Fact]
        public void TransformChangesRaiseTheirEventsWithNewAndOldValues()
        {
            Transform parent = new GameObject("Parent").transform, watched = new GameObject("Watched").transform;
            watched.parent = parent;
            TransformChangedEvents events = watched.gameObject.AddComponent<TransformChangedEvents>();
            events.WorldPositionChangedEvent += (now, old) => m_Log.Add("world " + old.x + ">" + now.x);
            events.LocalPositionChangedEvent += (now, old) => m_Log.Add("local " + old.x + ">" + now.x);
            events.RotationChangedEvent += (world, oldWorld, local, oldLocal) => m_Log.Add("rotation");
            events.ScaleChangedEvent += (now, old) => m_Log.Add("scale " + old.x + ">" + now.x);
            events.WorldTransformChangedEvent += (p, r, s, op, or, os) => m_Log.Add("world transform");
            events.LocalTransformChangedEvent += (p, r, s, op, or, os) => m_Log.Add("local transform");
            // The first frame records the starting values and logs nothing, which is why the
            // expected list opens with the first move.
            Player.Frame();

            watched.localPosition = new Vector3(1f, 0f, 0f);
            Player.Frame();
            // Moving only the parent changes the world x from 1 to 3 but not the local position,
            // so only world events fire.
            parent.position = new Vector3(2f, 0f, 0f);
            Player.Frame();
            watched.localRotation = Quaternion.Euler(0f, 90f, 0f);
            Player.Frame();
            // A scale change logs the scale event and the local transform event, but no world
            // transform event.
            watched.localScale = new Vector3(2f, 2f, 2f);
            Player.Frame();

            Assert.Equal(new[]
            {
                "world 0>1", "local 0>1", "world transform", "local transform",
                "world 1>3", "world transform",
                "rotation", "world transform", "local transform",
                "scale 1>2", "local transform"
            }, m_Log);
        }

        [Fact]
        public void ClickingRaisesClickAndASecondQuickClickAlsoDoubleClick()
        {
            UIEvents events = new GameObject("Card").AddComponent<UIEvents>();
            events.ClickedEvent += () => m_Log.Add("click");
            // Each C# event is logged before its UnityEvent counterpart, in both the click and the
            // double-click pairs.
            events.ClickedUnityEvent.AddListener(() => m_Log.Add("unity click"));
            events.DoubleClickedEvent += () => m_Log.Add("double");
            events.DoubleClickedUnityEvent.AddListener(() => m_Log.Add("unity double"));

            Pointer.Click(events.gameObject);
            Player.Frame();
            // Two clicks one frame apart make a double click: the second logs its click pair, then
            // the double pair.
            Pointer.Click(events.gameObject);
            // After a full second, the next click counts as single again.
            Player.RunFor(1f);
            Pointer.Click(events.gameObject);

            Assert.Equal(new[] { "click", "unity click", "click", "unity click", "double", "unity double", "click", "unity click" }, m_Log);
        }

        [Fact]
        public void NullableBooleansConvertBothWays()
        {
            // Casting 7 gives a value outside the three named cases, and it must convert to null.
            NullableBooleanType[] types = { NullableBooleanType.True, NullableBooleanType.False, NullableBooleanType.Null, (NullableBooleanType)7 };
            Assert.Equal(new bool?[] { true, false, null, null }, System.Array.ConvertAll(types, t => NullableBoolean.Convert(t)));
            Assert.Equal(new[] { types[0], types[1], types[2] }, System.Array.ConvertAll(new bool?[] { true, false, null }, b => NullableBoolean.Convert(b)));
        }

        [Fact]
        public void AParticleFliesUnderGravityAndDragThenTurnsOffAndCanReplay()
        {
            GameObject go = Inactive("Leaf");
            go.transform.parent = new GameObject("Branch").transform;
            // The parent at x 2 plus the local (1,1,0) puts the leaf at world (3,1,0).
            go.transform.parent.position = new Vector3(2f, 0f, 0f);
            go.transform.localPosition = new Vector3(1f, 1f, 0f);
            PhysicsParticle particle = Set(go.AddComponent<PhysicsParticle>(), "m_Duration", 0.5f);
            Set(Set(particle, "m_ForceX", new Vector2(0.05f, 0.05f)), "m_ForceY", new Vector2(3f, 3f));
            go.SetActive(true);
            float dt = 1f / 60f;

            particle.Animate();
            Player.Frame();
            // After one 1/60 s frame, each force is reduced by dt before the step. So y = 1 + (3 -
            // 1/60)/60 ≈ 1.0497 and x = 3 + (0.05 - 1/60)/60 ≈ 3.00056.
            Near(new Vector3(3f + (0.05f - dt) * dt, 1f + (3f - dt) * dt, 0f), go.transform.position);
            Player.RunFor(0.2f);
            float stoppedX = go.transform.position.x;
            Player.RunFor(0.1f);
            // Horizontal motion ends well within the 0.5 s duration: x has moved past 3, then
            // stays the same over the next 0.1 s.
            Assert.True(stoppedX > 3f && stoppedX == go.transform.position.x);
            Player.RunFor(0.3f);
            // Once the 0.5 s duration is past, the particle deactivates its object.
            Assert.False(go.activeSelf);

            // Animate reactivates the object and puts it back at its start, (3,1,0).
            particle.Animate();
            Assert.True(go.activeSelf && go.transform.position == new Vector3(3f, 1f, 0f));
        }

        [Fact]
        public void CursorDataSetsTheCursorOnlyWhenItHasATexture()
        {
            Texture2D texture = Assets.CreateTexture("Brush", 2, 2);
            CursorData data = Set(ScriptableObject.CreateInstance<CursorData>(), "m_Texture", texture);
            Set(data, "m_Hotspot", new Vector2(1f, 2f));

            // Only the textured data may take effect. Null and texture-less data must leave the
            // cursor as the first call set it.
            CursorData.SetCursor(data);
            CursorData.SetCursor(null);
            CursorData.SetCursor(ScriptableObject.CreateInstance<CursorData>());

            Assert.Same(texture, Get(typeof(Cursor), "texture"));
            Assert.Equal(new Vector2(1f, 2f), Get(typeof(Cursor), "hotspot"));
        }
    }
}
