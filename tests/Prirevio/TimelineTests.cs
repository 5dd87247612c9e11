/*
 * Tests the custom timeline tracks and the signal receiver with an int parameter. Each test builds
 * a TimelineAsset in code, binds tracks to scene objects through the Clip helper, plays it with a
 * PlayableDirector and advances time with Player.RunFor. The clips run from 0.5 s to 1 s, so the
 * checks fall before, inside and after that window, and the reset-on-pause settings undo the
 * changes once a clip ends.
 */
using System.Collections.Generic;
using Prirevio.Utilities;
using StandIn;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using static Tests.Prirevio.TestUtil;
using Variable = Prirevio.Utilities.AnimatorPlayableBehaviour.AnimatorVariable;

namespace Tests.Prirevio
{
    public class TimelineTests
    {
        private readonly TimelineAsset m_Timeline;
        private readonly PlayableDirector m_Director;

        public TimelineTests()
        {
            Player.Reset();
            m_Timeline = Timelines.Create("Timeline", 2);
            m_Director = new GameObject("Director").AddComponent<PlayableDirector>();
        }

        // A track bound to the target, holding one clip from 0.5 s to 1 s with the field set.
        private T Clip<T, TTrack>(Object target, string field, object value) where T : PlayableAsset where TTrack : TrackAsset
        {
            // Set follows a dotted path, so fields inside a clip's template can be set too.
            T clip = Set(ScriptableObject.CreateInstance<T>(), field, value);
            TTrack track = Timelines.AddTrack<TTrack>(m_Timeline);
            Timelines.AddClip(track, 0.5, 0.5, clip);
            Timelines.Bind(m_Director, track, target);
            return clip;
        }

        [Fact]
        public void EachCustomTrackChangesItsBoundObjectWhileItsClipPlays()
        {
            Transform home = new GameObject("Home").transform, target = new GameObject("Target").transform;
            Transform stage = new GameObject("Stage").transform, kid = new GameObject("Kid").transform;
            target.parent = home;
            // An exposed reference to kid, which the move clip makes a child of the target.
            ExposedTransform kidReference = Set(new ExposedTransform(), "m_ExposedReference", Timelines.Exposed(kid));
            TransformPlayableAsset move = Clip<TransformPlayableAsset, TransformTrackAsset>(target, "m_Parent", Timelines.Exposed(stage));
            // The children list also holds an empty reference, which the clip has to pass over.
            Set(Set(Set(move, "m_SetParent", true), "m_ResetOnPause", true), "m_Children", new List<ExposedTransform> { kidReference, new ExposedTransform() });
            Transform still = new GameObject("Still").transform;
            still.parent = home;
            // A clip on still without m_SetParent, which leaves its parent alone.
            Clip<TransformPlayableAsset, TransformTrackAsset>(still, "m_Parent", Timelines.Exposed(stage));

            Texture2D first = Assets.CreateTexture("A", 1, 1), second = Assets.CreateTexture("B", 1, 1), swapped = Assets.CreateTexture("C", 1, 1);
            Material[] materials = { Assets.CreateMaterial("A", first), Assets.CreateMaterial("B", second) };
            Renderer renderer = new GameObject("Painting").AddComponent<Renderer>();
            renderer.sharedMaterials = materials;
            // Textures apply by material index: material 0 gets swapped, null leaves material 1
            // with its own texture, and the third entry has no material to change.
            Set(Clip<RendererPlayableAsset, RendererTrackAsset>(renderer, "m_Template.m_MainTextures", new List<Texture> { swapped, null, swapped }), "m_Template.m_ResetOnPause", true);

            Mesh original = Assets.CreateMesh("A", Vector3.zero, Vector3.one), mesh = Assets.CreateMesh("B", Vector3.zero, Vector3.one);
            MeshFilter filter = new GameObject("Model").AddComponent<MeshFilter>();
            filter.sharedMesh = original;
            Set(Clip<MeshFilterPlayableAsset, MeshFilterTrackAsset>(filter, "m_Template.m_Mesh", mesh), "m_Template.m_ResetOnPause", true);

            Animator animator = new GameObject("Figure").AddComponent<Animator>();
            Variable pose = Set(new Variable(), "m_VariableType", Variable.AnimatorVariableType.Integer);
            // Minimum and maximum are both 3, so the integer the clip sets is 3.
            Set(Set(Set(pose, "m_VariableName", "Pose"), "m_MinValue", 3f), "m_MaxValue", 3f);
            Clip<AnimatorClipPlayableAsset, AnimatorTrackAsset>(animator, "m_Template.m_AnimatorVariables", new List<Variable> { pose });

            TimelineAsset inner = Timelines.Create("Inner", 5);
            // Its object is inactive, so while the clip runs this director stays paused.
            PlayableDirector bound = Inactive("Inner").AddComponent<PlayableDirector>();
            Clip<TimelinePlayableAsset, TimelineTrackAsset>(bound, "m_Template.m_Timeline", inner);

            m_Director.Play(m_Timeline, DirectorWrapMode.None);
            Player.RunFor(0.4f);
            // At 0.4 s no clip has started and everything is as built.
            Assert.True(target.parent == home && materials[0].mainTexture == first && filter.sharedMesh == original);

            Player.RunFor(0.2f);
            // At 0.6 s every clip is running: the target moved under stage and took kid as a
            // child, still stayed under home, and the mesh and first texture are swapped.
            Assert.True(target.parent == stage && kid.parent == target && still.parent == home);
            Assert.True(materials[0].mainTexture == swapped && materials[1].mainTexture == second && filter.sharedMesh == mesh);
            Assert.Equal(3, Services.AnimatorParameter(animator, "Pose"));
            Assert.Equal(PlayState.Paused, bound.state);

            // The animator clip does not write Pose again on later frames, so 0 stays; once
            // active, the bound director plays the inner timeline.
            animator.SetInteger("Pose", 0);
            bound.gameObject.SetActive(true);
            Player.Frame();
            Assert.Equal(0, Services.AnimatorParameter(animator, "Pose"));
            Assert.True(bound.state == PlayState.Playing && bound.playableAsset == inner);

            // At 1.1 s the clips have ended and reset: the target returns home, kid to having no
            // parent as before, and the texture and mesh to the originals.
            Player.RunFor(0.5f);
            Assert.True(target.parent == home && kid.parent == null);
            Assert.True(materials[0].mainTexture == first && filter.sharedMesh == original);
        }

        [Fact]
        public void AnEmittersValueReachesTheReceiversReaction()
        {
            SignalAsset ring = Timelines.Signal("Ring"), other = Timelines.Signal("Other");
            List<int> heard = new List<int>();
            SignalAssetEventPair<int> pair = Set(new SignalAssetEventPair<int>(), "m_Signal", ring);
            Set(pair, "m_Events", new SignalAssetEventPair<int>.ParameterizedEvent()).Events.AddListener(heard.Add);
            // The same pair is listed twice, so a matching signal reaches the list twice.
            Set(m_Director.gameObject.AddComponent<SignalReceiverWithInt>(), "m_SignalAssetEventPairs", new List<SignalAssetEventPair<int>> { pair, pair });
            TrackAsset markers = Timelines.MarkerTrack(m_Timeline);
            Timelines.AddMarker<SignalEmitterWithInt>(markers, 0.1, ring).parameter = 42;
            // Only the first marker reaches the receiver: the second carries another signal, and
            // the third a float parameter.
            Timelines.AddMarker<SignalEmitterWithInt>(markers, 0.2, other).parameter = 7;
            Timelines.AddMarker<SignalEmitterWithFloat>(markers, 0.3, ring).parameter = 1.5f;

            m_Director.Play(m_Timeline, DirectorWrapMode.None);
            // After 0.5 s all three markers have passed, and 42 was heard once for each listed
            // pair.
            Player.RunFor(0.5f);

            Assert.Equal(new[] { 42, 42 }, heard);
        }
    }
}
