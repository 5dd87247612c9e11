/*
 * Tests the direction and axis helpers with forward as +z (north) and right as +x (east). A
 * Direction combines a compass point with an above or below band, turning moves in 45° steps
 * within that band, and axes map to flag bits that combine into vectors.
 */
using System;
using System.Collections.Generic;
using Prirevio.Utilities;
using UnityEngine;
using Xunit;
using D = Prirevio.Utilities.DirectionUtilities;
using static Tests.Prirevio.TestUtil;

namespace Tests.Prirevio
{
    public class DirectionAxisTests
    {
        private static readonly Vector3 Forward = new Vector3(0f, 0f, 1f), Right = new Vector3(1f, 0f, 0f);

        [Fact]
        public void EveryDirectionTurnsIntoAVectorAndBack()
        {
            foreach (Direction direction in Enum.GetValues(typeof(Direction)))
            {
                // None has no vector, so it is left out of the round trip.
                if (direction != Direction.None)
                {
                    Assert.Equal(direction, D.GetDirection(D.GetDirectionVector(direction, Forward, Right), Forward, Right));
                }
            }

            // -x reads as west, -y as below and +z as north.
            Assert.Equal(Direction.NorthWestBelow, D.GetDirection(new Vector3(-1f, -1f, 1f), Forward, Right));
            // Facing south-west, a turn to the right is 90° clockwise and faces north-west.
            Assert.Equal(Direction.NorthWest, D.GetWorldDirection(Direction.SouthWest, RelativeDirection.Right, Forward, Right));
        }

        [Fact]
        public void TurningWrapsAroundWithinItsBand()
        {
            // Left and right turn by one 45° step, around by 180°.
            Assert.Equal(Direction.NorthWest, D.TurnDirection(Direction.North, TurnDirection.Left));
            Assert.Equal(Direction.North, D.TurnDirection(Direction.NorthWest, TurnDirection.Right));
            Assert.Equal(Direction.North, D.TurnDirection(Direction.South, TurnDirection.Around));
            // A direction above or below stays in its band, and AboveCenter has no compass part,
            // so turning leaves it as it is.
            Assert.Equal(Direction.NorthWestAbove, D.TurnDirection(Direction.NorthAbove, TurnDirection.Left));
            Assert.Equal(Direction.AboveCenter, D.TurnDirection(Direction.AboveCenter, TurnDirection.Right));
            // Three clockwise steps from north pass north-east and east to south-east; without a
            // count one step is taken.
            Assert.Equal(Direction.SouthEast, D.TurnDirection(Direction.North, ClockDirection.Clockwise, 3));
            Assert.Equal(Direction.NorthWest, D.TurnDirection(Direction.North, ClockDirection.CounterClockwise));
            Assert.Equal(ClockDirection.Clockwise, D.FlipClockDirection(ClockDirection.CounterClockwise));
        }

        [Fact]
        public void AxesBecomeFlagsAndFlagsBecomeVectors()
        {
            // The repeated X merges into a single flag.
            AxisFlags flags = AxisUtilities.ConvertAxisToFlag(new List<Axis> { Axis.X, Axis.InverseZ, Axis.X });
            Assert.Equal(AxisFlags.X | AxisFlags.InverseZ, flags);
            // Axes come back in X, Y, InverseZ order, whatever order the flags were combined in.
            Assert.Equal(new[] { Axis.X, Axis.Y, Axis.InverseZ }, AxisUtilities.GetAxisFromFlags(AxisFlags.Y | AxisFlags.InverseZ | AxisFlags.X));
            Near(new Vector3(1f, 0f, -1f), AxisUtilities.CreateVector3AxisFlags(flags));
            // X and InverseX cancel, leaving only the Y component.
            Near(Vector3.up, AxisUtilities.CreateVector3AxisFlags(AxisFlags.X | AxisFlags.InverseX | AxisFlags.Y));
            // An inverse axis reads its component negated, so InverseY of (1, 2, 3) is -2.
            Assert.Equal(-2f, AxisUtilities.GetFloatFromVector3Axis(Axis.InverseY, new Vector3(1f, 2f, 3f)));
        }
    }
}
