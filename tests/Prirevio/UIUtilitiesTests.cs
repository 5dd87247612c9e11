/*
 * Drives Prirevio UI components with simulated pointer input and checks image colors, rect offsets
 * and scales, and the order of raised events. Button builds an inactive pressable or selectable:
 * its visual states are written into nested serialized fields by dotted path, and every event it
 * raises is logged into m_Events. Each test activates the object only after that setup. Group puts
 * three such options into a SelectableGroup whose change event logs into the same list, so one
 * test filters by prefix. The last test wires a VolumeSliderUI to a Slider and follows the mixer
 * and saved values.
 */
using System;
using System.Collections.Generic;
using Prirevio.UIUtilities;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Prirevio.TestUtil;
using Selectable = Prirevio.UIUtilities.Selectable;

namespace Tests.Prirevio
{
    public class UIUtilitiesTests
    {
        /// <summary>
        /// Each state gets its own color and the default is white, so an asserted image color
        /// identifies exactly one state.
        /// </summary>
        private static readonly Color Hover = Color.gray, Pressed = Color.black, Chosen = Color.cyan;
        /// <summary>
        /// Holds raised events in order. xUnit builds a new instance for each test, so the list
        /// starts empty every time.
        /// </summary>
        private readonly List<string> m_Events = new List<string>();

        public UIUtilitiesTests()
        {
            // Runs before every test, since xUnit constructs the class once per test.
            Player.Reset();
        }

        // A button whose image changes per state; pressed, it sinks 5 units and shrinks.
        private T Button<T>(string name, out Image image, float pressedDuration = 0f) where T : Pressable
        {
            // The object is built inactive so every field is written before the components are
            // enabled. Callers call SetActive(true) afterwards.
            GameObject go = Inactive(name);
            go.AddComponent<RectTransform>();
            image = go.AddComponent<Image>();
            T button = go.AddComponent<T>();
            // All three states share the one Image and differ only by color, so image.color alone
            // shows the current state.
            foreach ((string state, Color color) in new[] { ("Default", Color.white), ("Hovering", Hover), ("Pressed", Pressed) })
            {
                string visuals = "m_DefaultVisualState.m_BackgroundImageVisual.m_" + state + "Visuals.";
                // Set returns its target, which lets two writes chain in one statement.
                Set(Set(button, visuals + "m_Image", image), visuals + "m_Color", color);
            }
            string pressed = "m_DefaultVisualState.m_BackgroundImageVisual.m_PressedVisuals.";
            Set(Set(button, pressed + "m_Offset", new Vector3(0f, -5f, 0f)), pressed + "m_Scale", new Vector3(0.9f, 0.9f, 0.9f));
            // The duration defaults to zero, so the pressed offset and scale apply at once unless
            // a test passes a duration.
            Set(button, pressed + "m_OffsetAnimationDuration", pressedDuration);
            button.StartHoverEvent.AddListener(b => m_Events.Add("hover"));
            button.StopHoverEvent.AddListener(b => m_Events.Add("stop-hover"));
            button.PressEvent.AddListener(b => m_Events.Add("press"));
            button.ReleaseEvent.AddListener(b => m_Events.Add("release"));
            // Only selectables get a selected look and selection events. Their selected default
            // visual uses the same image in the Chosen color.
            if (button is Selectable selectable)
            {
                string chosen = "m_SelectedVisualState.m_BackgroundImageVisual.m_DefaultVisuals.";
                Set(Set(button, chosen + "m_Image", image), chosen + "m_Color", Chosen);
                selectable.SelectedEvent.AddListener(s => m_Events.Add("selected"));
                selectable.DeselectedEvent.AddListener(s => m_Events.Add("deselected"));
            }
            return button;
        }

        [Fact]
        public void HoverPressAndReleaseShowTheirVisualsAndRaiseTheirEvents()
        {
            GameObject go = Button<Pressable>("Button", out Image image).gameObject;
            RectTransform rect = (RectTransform)go.transform;
            go.SetActive(true);
            Assert.Equal(Color.white, image.color);

            Pointer.Enter(go);
            Assert.Equal(Hover, image.color);
            Pointer.Down(go);
            Assert.Equal(Pressed, image.color);
            // Pressing applies the -5 offset and the 0.9 scale immediately because the pressed
            // duration is zero.
            Assert.True(rect.anchoredPosition3D == new Vector3(0f, -5f, 0f) && rect.localScale == new Vector3(0.9f, 0.9f, 0.9f));
            Pointer.Up(go);
            Assert.Equal(Hover, image.color);
            // Releasing while still hovering returns to the hover color, zero offset and unit
            // scale.
            Assert.True(rect.anchoredPosition3D == Vector3.zero && rect.localScale == Vector3.one);
            Pointer.Exit(go);
            Assert.Equal(Color.white, image.color);

            // Leaving while pressed raises stop-hover, and the pointer-up that follows outside
            // raises no release, as the last three logged events show.
            Pointer.Enter(go);
            Pointer.Down(go);
            Pointer.Exit(go);
            Pointer.Up(go);
            Assert.Equal(Color.white, image.color);
            Assert.Equal(new[] { "hover", "press", "release", "stop-hover", "hover", "press", "stop-hover" }, m_Events);
        }

        [Fact]
        public void AnAnimatedOffsetMovesOverItsDuration()
        {
            // The pressed offset animates over 0.2 s. The hover offset below gets a slower 0.4 s
            // so the two animations can overlap.
            Pressable button = Button<Pressable>("Button", out _, 0.2f);
            string hovering = "m_DefaultVisualState.m_BackgroundImageVisual.m_HoveringVisuals.";
            Set(Set(button, hovering + "m_Offset", new Vector3(0f, 3f, 0f)), hovering + "m_OffsetAnimationDuration", 0.4f);
            GameObject go = button.gameObject;
            RectTransform rect = (RectTransform)go.transform;
            go.SetActive(true);

            Pointer.Down(go);
            Player.Frame();
            // One frame into the 0.2 s animation, the y offset must sit strictly between 0 and -5.
            Assert.InRange(rect.anchoredPosition.y, -4.9f, -0.1f);
            // 0.3 s is longer than the 0.2 s duration, so the offset has fully arrived.
            Player.RunFor(0.3f);
            Near(new Vector3(0f, -5f, 0f), rect.anchoredPosition3D);
            Pointer.Up(go);
            // No Enter was sent, so release goes to the default visuals, whose offset has no
            // duration and lands at once.
            Near(Vector3.zero, rect.anchoredPosition3D);

            // A press during the slower hover offset stops it, so it cannot end at the hover offset.
            Pointer.Enter(go);
            Pointer.Down(go);
            // 0.5 s outlasts both the 0.2 s and 0.4 s durations, so only the pressed offset can
            // remain.
            Player.RunFor(0.5f);
            Near(new Vector3(0f, -5f, 0f), rect.anchoredPosition3D);
        }

        [Fact]
        public void ADisabledPressableIgnoresThePointerAndStartsOverWhenEnabled()
        {
            Pressable button = Button<Pressable>("Button", out Image image);
            GameObject go = button.gameObject;
            go.SetActive(true);
            Pointer.Enter(go);
            Pointer.Down(go);

            // Once disabled while pressed, the component must ignore the up, exit and enter that
            // follow and keep its pressed color.
            button.enabled = false;
            Pointer.Up(go);
            Pointer.Exit(go);
            Pointer.Enter(go);
            Assert.Equal(Pressed, image.color);
            // Re-enabling drops the stale press: the color returns to default, and neither release
            // nor stop-hover is logged.
            button.enabled = true;

            Assert.Equal(Color.white, image.color);
            Assert.Equal(new[] { "hover", "press" }, m_Events);
        }

        [Fact]
        public void ClickingASelectableTogglesItsSelectionEventsAndVisuals()
        {
            // The option starts selected through its serialized flag, which is set before
            // activation.
            Selectable selectable = Set(Button<Selectable>("Option", out Image image), "m_IsSelected", true);
            selectable.gameObject.SetActive(true);
            Assert.True(selectable.IsSelected);
            Assert.Equal(Chosen, image.color);

            // Clicking a selected option deselects it and logs press, release, then deselected.
            Pointer.Click(selectable.gameObject);
            Assert.False(selectable.IsSelected);
            Assert.Equal(Color.white, image.color);
            Pointer.Click(selectable.gameObject);
            // Selecting an option that is already selected logs no second selected event.
            selectable.Select(true);

            Assert.Equal(Chosen, image.color);
            Assert.Equal(new[] { "press", "release", "deselected", "press", "release", "selected" }, m_Events);
        }

        /// <summary>
        /// The three options are activated first and the group last. One frame then runs, so
        /// anything the group does on start has happened before the caller checks it.
        /// </summary>
        private SelectableGroup Group(bool requireSelection, out Selectable[] options)
        {
            options = new Selectable[3];
            for (int i = 0; i < options.Length; i++)
            {
                options[i] = Button<Selectable>("Option" + i, out _);
                options[i].gameObject.SetActive(true);
            }
            SelectableGroup group = Set(Inactive("Group").AddComponent<SelectableGroup>(), "m_Selectables", new List<Selectable>(options));
            Set(group, "m_RequireSelection", requireSelection);
            // Logs each change as "group <name> <index>". The null-conditional keeps a null
            // selectable from throwing.
            Persistent.Bind(group.SelectedChangedEvent, (s, index) => m_Events.Add("group " + s?.name + " " + index));
            group.gameObject.SetActive(true);
            Player.Frame();
            return group;
        }

        /// <summary>
        /// Returns the options' selection flags in order, for array comparison.
        /// </summary>
        private static bool[] States(Selectable[] options) => Array.ConvertAll(options, o => o.IsSelected);

        [Fact]
        public void AGroupKeepsOneSelectedAtATime()
        {
            SelectableGroup group = Group(false, out Selectable[] options);
            Assert.Null(group.CurrentSelectable);

            // Clicking a second option deselects the first, so only the last one clicked stays
            // selected.
            Pointer.Click(options[1].gameObject);
            Pointer.Click(options[2].gameObject);
            Assert.Equal(new[] { false, false, true }, States(options));
            // Button events share the log, so only entries starting with "group" are compared.
            Assert.Equal(new[] { "group Option1 1", "group Option2 2" }, m_Events.FindAll(e => e.StartsWith("group")));

            // Without a required selection, clicking the current option clears the group.
            Pointer.Click(options[2].gameObject);
            Assert.False(options[2].IsSelected);
            Assert.Null(group.CurrentSelectable);
        }

        [Fact]
        public void ARequiredSelectionStartsOnTheFirstAndCannotBeCleared()
        {
            // The required group selected option 0 by itself during Group's activation frame.
            SelectableGroup group = Group(true, out Selectable[] options);
            Assert.True(options[0].IsSelected);

            // None of these three may change the selection: clicking the selected option, the
            // out-of-range index 7, or an option outside the group's list.
            Pointer.Click(options[0].gameObject);
            group.Select(7);
            group.Select(Button<Selectable>("Stranger", out _));
            Assert.Equal(new[] { true, false, false }, States(options));
            Assert.Same(options[0], group.CurrentSelectable);

            group.Select(2);
            Assert.Equal(new[] { false, false, true }, States(options));

            // Before a required group has any selection, null selects nothing.
            SelectableGroup fresh = Set(Inactive("Fresh").AddComponent<SelectableGroup>(), "m_Selectables", new List<Selectable>(options));
            Set(fresh, "m_RequireSelection", true).Select(null);
            Assert.Null(fresh.CurrentSelectable);
        }

        [Fact]
        public void MovingTheVolumeSliderSetsTheVolumeAndSavingKeepsIt()
        {
            GameObject go = Inactive("Volume");
            Slider slider = go.AddComponent<Slider>();
            VolumeSliderUI ui = Set(go.AddComponent<VolumeSliderUI>(), "m_Slider", slider);
            // Binds OnSliderValueChanged to the slider so that moving the slider calls into the
            // UI.
            Persistent.Bind(slider, ui.OnSliderValueChanged);
            go.SetActive(true);
            // mixer receives values through the setter callback. saved acts as the stored volume
            // for both the getter and the setter.
            float mixer = -1f, saved = 0.3f;

            // With no callbacks, nothing can be saved and the slider keeps its initial 0.
            ui.Initialize(null, null, null);
            Assert.False(ui.SerializeVolume());
            Assert.Equal(0f, slider.value);

            // Initialization reads 0.3 from the getter and pushes it to both the slider and the
            // mixer.
            ui.Initialize(v => mixer = v, v => saved = v, () => saved);
            Assert.Equal(new[] { 0.3f, 0.3f }, new[] { slider.value, mixer });
            // Moving the slider updates only the mixer. The stored value waits for
            // SerializeVolume.
            slider.value = 0.8f;
            Assert.Equal(new[] { 0.8f, 0.3f }, new[] { mixer, saved });
            Assert.True(ui.SerializeVolume());
            slider.value = 0.1f;
            // Reset throws away the unsaved 0.1 and restores the last saved 0.8 to both the slider
            // and the mixer.
            ui.ResetSliderAndVolume();
            Assert.Equal(new[] { 0.8f, 0.8f, 0.8f }, new[] { slider.value, mixer, saved });
        }
    }
}
