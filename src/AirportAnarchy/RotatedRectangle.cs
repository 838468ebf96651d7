/*
 * Overlap tests build each rectangle's four corners from its unturned CollisionRectangle and
 * Rotation on every call. They then project both corner sets onto each rectangle's two edge
 * directions. A plain Rectangle is tested as one with rotation 0.
 */
using System;
using Microsoft.Xna.Framework;

namespace AirportAnarchy
{
    /// <summary>
    /// A rectangle turned by Rotation about its centre. Two of them overlap unless one of their
    /// four edge directions separates their corners (the separating axis test).
    /// </summary>
    class RotatedRectangle
    {
        public Rectangle CollisionRectangle;
        public float Rotation;

        public RotatedRectangle(Rectangle theRectangle, float theRotation)
        {
            CollisionRectangle = theRectangle;
            Rotation = theRotation;
        }

        /// <summary>
        /// Moves the rectangle's top-left corner.
        /// </summary>
        public void SetPosition(Vector2 thePosition)
        {
            // Casts truncate toward zero, so 10.7 becomes 10 and -0.5 becomes 0.
            CollisionRectangle.X = (int)thePosition.X;
            CollisionRectangle.Y = (int)thePosition.Y;
        }

        public bool Intersects(Rectangle theRectangle)
        {
            return Intersects(new RotatedRectangle(theRectangle, 0.0f));
        }

        public bool Intersects(RotatedRectangle theRectangle)
        {
            Vector2[] mine = Corners();
            Vector2[] theirs = theRectangle.Corners();
            // Opposite edges are parallel, so two edges per rectangle give all four axes. The axes
            // are not normalised, which is fine because both shapes are projected onto the same
            // vector.
            Vector2[] axes = { mine[1] - mine[0], mine[3] - mine[0], theirs[1] - theirs[0], theirs[3] - theirs[0] };

            foreach (Vector2 axis in axes)
            {
                if (IsSeparatedOn(axis, mine, theirs))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Top-left, top-right, bottom-right and bottom-left, turned about the centre.
        /// </summary>
        Vector2[] Corners()
        {
            // Float halves keep odd sizes exact: X 0 and width 5 give a centre x of 2.5.
            Vector2 centre = new Vector2(CollisionRectangle.X + CollisionRectangle.Width / 2.0f, CollisionRectangle.Y + CollisionRectangle.Height / 2.0f);
            Vector2 half = new Vector2(CollisionRectangle.Width / 2.0f, CollisionRectangle.Height / 2.0f);
            // Radians; with y growing downward, a positive angle turns clockwise on screen.
            Matrix turn = Matrix.CreateRotationZ(Rotation);

            return new[]
            {
                centre + Vector2.Transform(new Vector2(-half.X, -half.Y), turn),
                centre + Vector2.Transform(new Vector2(half.X, -half.Y), turn),
                centre + Vector2.Transform(new Vector2(half.X, half.Y), turn),
                centre + Vector2.Transform(new Vector2(-half.X, half.Y), turn),
            };
        }

        /// <summary>
        /// Touching edges do not overlap, as with Rectangle.Intersects.
        /// </summary>
        static bool IsSeparatedOn(Vector2 theAxis, Vector2[] a, Vector2[] b)
        {
            float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
            foreach (Vector2 corner in a)
            {
                float d = Vector2.Dot(corner, theAxis);
                minA = Math.Min(minA, d);
                maxA = Math.Max(maxA, d);
            }
            foreach (Vector2 corner in b)
            {
                float d = Vector2.Dot(corner, theAxis);
                minB = Math.Min(minB, d);
                maxB = Math.Max(maxB, d);
            }
            // Projections 0 to 10 and 10 to 20 meet at 10, so they count as separated. A rectangle
            // of zero width or height gives a zero axis on which every projection is 0, so it
            // never intersects anything.
            return maxA <= minB || maxB <= minA;
        }
    }
}
