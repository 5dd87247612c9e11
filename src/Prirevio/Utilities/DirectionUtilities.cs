/*
 * Converts between Direction values, vectors and rotations in a frame given by forward and right,
 * with up taken as Cross(forward, right). The arithmetic treats Direction as three layers of nine:
 * value % 9 picks the horizontal entry, 0 for none and 1 to 8 for compass steps of 45 degrees, and
 * value / 9 picks the layer, 0 level, 1 above and 2 below. GetRotation and GetDirectionVector go
 * from a value to geometry, GetDirection quantizes a vector back to a value, and TurnDirection
 * steps around the compass within one layer.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    public static class DirectionUtilities
    {
        private static float EPSILON = 0.000001f;

        public static int DIRECTION_COUNT = 8;
        /// <summary>
        /// Twenty-seven colors in three groups of nine, matching the three layers of the direction
        /// layout, with the second group in lighter and the third in darker shades.
        /// </summary>
        public static readonly Color[] COLORS = new Color[]
        {
            new Color(0, 0, 0),
            new Color(0.5f, 1, 0),
            new Color(1, 0.75f, 0),
            new Color(1, 0, 0),
            new Color(1, 0, 0.75f),
            new Color(0.5f, 0, 1),
            new Color(0, 0.25f, 1),
            new Color(0, 1, 1),
            new Color(0, 1, 0.25f),
            new Color(1, 1, 1),
            new Color(0.75f, 1, 0.25f),
            new Color(1, 0.85f, 0.5f),
            new Color(1, 0.5f, 0.5f),
            new Color(1, 0.5f, 0.85f),
            new Color(0.75f, 0.5f, 1),
            new Color(0.5f, 0.65f, 1),
            new Color(0.5f, 1, 1),
            new Color(0.5f, 1, 0.65f),
            new Color(0, 0, 0),
            new Color(0.25f, 0.5f, 0),
            new Color(0.5f, 0.375f, 0),
            new Color(0.5f, 0, 0),
            new Color(0.5f, 0, 0.375f),
            new Color(0.25f, 0, 0.5f),
            new Color(0f, 0.125f, 0.5f),
            new Color(0, 0.5f, 0.5f),
            new Color(0, 0.5f, 0.125f)
        };

        //------------------------------------------------------------------------------------------------------------------
        // Public
        //------------------------------------------------------------------------------------------------------------------
        public static Direction GetWorldDirection(Direction direction, RelativeDirection relativeDirection, Vector3 forward, Vector3 right)
        {
            // relativeDirection is reinterpreted by value as a Direction, its rotation is applied
            // to the vector of direction, and the result is quantized back in the same frame.
            Vector3 directionVector = GetDirectionVector(direction, forward, right);

            return GetDirection(GetRotation((Direction)relativeDirection, forward, right) * directionVector, forward, right);
        }
        public static Direction TurnDirection(Direction direction, TurnDirection turnDirection, int steps = 1)
        {
            // None and the two centre values have no compass heading, so turning returns them
            // unchanged.
            switch (direction)
            {
                case Direction.None:
                case Direction.AboveCenter:
                case Direction.BelowCenter:
                    return direction;
            }

            int dir = (int)direction;

            // Turning stays within the layer of the input: level, above or below.
            int start = (int)Direction.North;
            int end = (int)Direction.NorthWest;
            if (dir >= (int)Direction.NorthAbove && dir <= (int)Direction.NorthWestAbove)
            {
                start = (int)Direction.NorthAbove;
                end = (int)Direction.NorthWestAbove;
            }
            else if (dir >= (int)Direction.NorthBelow && dir <= (int)Direction.NorthWestBelow)
            {
                start = (int)Direction.NorthBelow;
                end = (int)Direction.NorthWestBelow;
            }

            for (int i = 0; i < steps; ++i)
            {
                switch (turnDirection)
                {
                    default:
                    case Prirevio.Utilities.TurnDirection.None:
                        break;

                    case Prirevio.Utilities.TurnDirection.Left:
                        {
                            --dir;
                            if (dir < start)
                            {
                                // Wraps past the first entry of the layer round to its last.
                                dir = end - (start - dir - 1);
                            }
                        }
                        break;

                    case Prirevio.Utilities.TurnDirection.Right:
                        {
                            ++dir;
                            if (dir > end)
                            {
                                dir = start + (dir - end - 1);
                            }
                        }
                        break;

                    case Prirevio.Utilities.TurnDirection.Around:
                        {
                            // Four 45-degree steps make a half turn; from the second-to-last
                            // entry, end + 3 wraps to start + 2.
                            dir += 4;
                            if (dir > end)
                            {
                                dir = start + (dir - end - 1);
                            }
                        }
                        break;
                }
            }

            return (Direction)dir;
        }
        public static Direction TurnDirection(Direction direction, ClockDirection clockDirection, int steps = 1)
        {
            // ClockDirection values are passed through by value as TurnDirection.
            return TurnDirection(direction, (TurnDirection)clockDirection, steps);
        }
        
        public static Direction GetDirection(Vector3 directionVector, Vector3 forward, Vector3 right)
        {
            // Each dot product is compared against EPSILON, not zero, so tiny components count as
            // none; since the vector is not normalized, a very short vector classifies as None.
            float forwardX = Vector3.Dot(directionVector, forward);
            bool north = false;
            bool south = false;
            if (forwardX > EPSILON)
            {
                north = true;
            }
            else if (forwardX < -EPSILON)
            {
                south = true;
            }

            float forwardY = Vector3.Dot(directionVector, right);
            bool east = false;
            bool west = false;
            if (forwardY > EPSILON)
            {
                east = true;
            }
            else if (forwardY < -EPSILON)
            {
                west = true;
            }

            float forwardZ = Vector3.Dot(directionVector, Vector3.Cross(forward, right));
            bool above = false;
            bool below = false;
            if (forwardZ > EPSILON)
            {
                above = true;
            }
            else if (forwardZ < -EPSILON)
            {
                below = true;
            }

            // Any non-zero side component turns north or south into a diagonal, so (0.01 right, 1
            // forward) gives NorthEast rather than North.
            Direction direction = Direction.None;
            if (north)
            {
                if (east)
                {
                    direction = Direction.NorthEast;
                }
                else if (west)
                {
                    direction = Direction.NorthWest;
                }
                else
                {
                    direction = Direction.North;
                }
            }
            else if (south)
            {
                if (east)
                {
                    direction = Direction.SouthEast;
                }
                else if (west)
                {
                    direction = Direction.SouthWest;
                }
                else
                {
                    direction = Direction.South;
                }
            }
            else if (east)
            {
                direction = Direction.East;
            }
            else if (west)
            {
                direction = Direction.West;
            }

            if (above)
            {
                // Layer offsets are +9 for above and +18 for below; a purely vertical vector has
                // no horizontal part and lands on 9 or 18.
                direction = (Direction)((int)direction + 9);
            }
            else if (below)
            {
                direction = (Direction)((int)direction + 18);
            }

            return direction;
        }
        public static Direction GetDirection(Quaternion rotation, Vector3 forward, Vector3 right)
        {
            // Classifies the rotated forward vector, so only the heading of the rotation matters,
            // not its roll about forward.
            return GetDirection(rotation * forward, forward, right);
        }

        public static Vector3 GetDirectionVector(Direction direction, Vector3 forward, Vector3 right)
        {
            return GetRotation(direction, forward, right) * forward;
        }
        public static Quaternion GetRotation(Direction direction, Vector3 forward, Vector3 right)
        {
            // Get the horizontal variable
            int horizontalDirection = (int)direction % 9;

            // Get the horizontal angle
            float horizontalAngle = 0f;
            // Entries 1 to 8 map to 0, 45, ..., 315 degrees; entry 3, for example, gives 90.
            if (horizontalDirection > 0)
            {
                horizontalAngle = (horizontalDirection - 1) * 45;
            }

            // Get the vertical variable
            int verticalDirection = Mathf.FloorToInt((int)direction / 9.0f);

            // Get the upwards angle
            float verticalAngle = 0f;
            if (verticalDirection == 1)
            {
                verticalAngle = -45f;
                // With no horizontal entry the tilt doubles to a full 90 degrees.
                if (horizontalDirection == 0)
                {
                    verticalAngle -= 45;
                }
            }
            else if (verticalDirection == 2)
            {
                verticalAngle = 45f;
                if (horizontalDirection == 0)
                {
                    verticalAngle += 45;
                }
            }

            // Create direction
            Vector3 verticalDirVec = verticalAngle * right;
            // Quaternion.Euler reads the sum as x, y and z degrees. With forward = Vector3.forward
            // and right = Vector3.right, up is Vector3.up, so the vertical angle becomes an x
            // rotation and the horizontal one a y rotation; horizontal entry 3 turns (0, 0, 1)
            // into (1, 0, 0), and layer 1 with entry 0 gives -90 about x, turning forward into (0,
            // 1, 0).
            Vector3 horizontalDirVec = horizontalAngle * Vector3.Cross(forward, right);

            return Quaternion.Euler(verticalDirVec + horizontalDirVec);
        }

        public static ClockDirection FlipClockDirection(ClockDirection direction)
        {
            switch (direction)
            {
                default:
                case ClockDirection.None:
                    // Unknown values also map to None.
                    return ClockDirection.None;

                case ClockDirection.Clockwise:
                    return ClockDirection.CounterClockwise;

                case ClockDirection.CounterClockwise:
                    return ClockDirection.Clockwise;
            }
        }
    }
}
