// Stands in for Farseer's geometry: AABB, shapes (polygon, circle), Vertices, PolygonTools, MathUtils and Settings.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics
{
    public static class Settings
    {
        public const float Epsilon = 1.192092896e-07f;
    }
}

namespace FarseerPhysics.Collision
{
    public struct AABB
    {
        public FVector2 LowerBound;
        public FVector2 UpperBound;

        public AABB(FVector2 min, FVector2 max) { LowerBound = min; UpperBound = max; }

        public AABB(FVector2 center, float width, float height)
        {
            LowerBound = center - new FVector2(width / 2f, height / 2f);
            UpperBound = center + new FVector2(width / 2f, height / 2f);
        }

        public static bool TestOverlap(ref AABB a, ref AABB b)
        {
            return a.LowerBound.X <= b.UpperBound.X && b.LowerBound.X <= a.UpperBound.X
                && a.LowerBound.Y <= b.UpperBound.Y && b.LowerBound.Y <= a.UpperBound.Y;
        }
    }
}

namespace FarseerPhysics.Common
{
    // Counter-clockwise points of a convex polygon, in body coordinates.
    public class Vertices : List<FVector2>
    {
        public Vertices() { }
        public Vertices(IEnumerable<FVector2> vertices) : base(vertices) { }
    }

    public static class PolygonTools
    {
        // A box of half-extents hx, hy turned by angle about its centre, placed at center.
        public static Vertices CreateRectangle(float hx, float hy, FVector2 center, float angle)
        {
            FMatrix rot = FMatrix.CreateRotationZ(angle);
            Vertices v = new Vertices();
            v.Add(FVector2.Transform(new FVector2(-hx, -hy), rot) + center);
            v.Add(FVector2.Transform(new FVector2(hx, -hy), rot) + center);
            v.Add(FVector2.Transform(new FVector2(hx, hy), rot) + center);
            v.Add(FVector2.Transform(new FVector2(-hx, hy), rot) + center);
            return v;
        }
    }

    public static class MathUtils
    {
        // Signed angle from p1 to p2, in (-Pi, Pi].
        public static double VectorAngle(FVector2 p1, FVector2 p2)
        {
            double d = Math.Atan2(p2.Y, p2.X) - Math.Atan2(p1.Y, p1.X);
            while (d > Math.PI) d -= 2 * Math.PI;
            while (d <= -Math.PI) d += 2 * Math.PI;
            return d;
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    using FarseerPhysics.Common;

    public abstract class Shape
    {
        public float Density;
        public float Radius;

        internal abstract float Area { get; }
        internal abstract Shape Clone();
    }

    public class PolygonShape : Shape
    {
        private Vertices _vertices;

        public PolygonShape(Vertices vertices, float density) { Vertices = vertices; Density = density; }

        public Vertices Vertices
        {
            get { return _vertices; }
            // Copies the points as given, with no check of their count or order. Farseer's setter
            // asserts a count from 3 up to Settings.MaxPolygonVertices. When
            // Settings.UseConvexHullPolygons is set, it also reorders the points counter-clockwise
            // or replaces them with their convex hull. It then computes the normals and mass data
            // straight away.
            set { _vertices = new Vertices(value); }
        }

        internal override float Area
        {
            get
            {
                float a = 0f;
                for (int i = 0; i < _vertices.Count; i++)
                {
                    FVector2 p = _vertices[i], q = _vertices[(i + 1) % _vertices.Count];
                    a += p.X * q.Y - q.X * p.Y;
                }
                return Math.Abs(a) / 2f;
            }
        }

        internal override Shape Clone() { return new PolygonShape(_vertices, Density); }
    }

    public class CircleShape : Shape
    {
        public FVector2 Position;

        public CircleShape(float radius, float density) { Radius = radius; Density = density; }

        internal override float Area { get { return (float)Math.PI * Radius * Radius; } }
        internal override Shape Clone() { return new CircleShape(Radius, Density) { Position = Position }; }
    }
}
