// Stands in for the XNA maths Farseer ships (Microsoft.Xna.Framework): FVector2, FMatrix, MathHelper.
using System;

namespace Microsoft.Xna.Framework
{
    public struct FVector2
    {
        public float X;
        public float Y;

        public FVector2(float x, float y) { X = x; Y = y; }
        public FVector2(float value) { X = value; Y = value; }

        public static FVector2 Zero { get { return new FVector2(0f, 0f); } }
        public static FVector2 One { get { return new FVector2(1f, 1f); } }
        public static FVector2 UnitX { get { return new FVector2(1f, 0f); } }
        public static FVector2 UnitY { get { return new FVector2(0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public float LengthSquared() { return X * X + Y * Y; }

        public static float Distance(FVector2 value1, FVector2 value2) { return (value1 - value2).Length(); }
        public static void Distance(ref FVector2 value1, ref FVector2 value2, out float result) { result = (value1 - value2).Length(); }
        public static float DistanceSquared(FVector2 value1, FVector2 value2) { return (value1 - value2).LengthSquared(); }
        public static void DistanceSquared(ref FVector2 value1, ref FVector2 value2, out float result) { result = (value1 - value2).LengthSquared(); }
        public static float Dot(FVector2 value1, FVector2 value2) { return value1.X * value2.X + value1.Y * value2.Y; }

        // Row vector times matrix, as XNA does.
        public static FVector2 Transform(FVector2 position, FMatrix matrix)
        {
            return new FVector2(position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
        }

        public static FVector2 operator +(FVector2 value1, FVector2 value2) { return new FVector2(value1.X + value2.X, value1.Y + value2.Y); }
        public static FVector2 operator -(FVector2 value1, FVector2 value2) { return new FVector2(value1.X - value2.X, value1.Y - value2.Y); }
        public static FVector2 operator -(FVector2 value) { return new FVector2(-value.X, -value.Y); }
        public static FVector2 operator *(FVector2 value, float scaleFactor) { return new FVector2(value.X * scaleFactor, value.Y * scaleFactor); }
        public static FVector2 operator *(float scaleFactor, FVector2 value) { return new FVector2(value.X * scaleFactor, value.Y * scaleFactor); }
        public static FVector2 operator /(FVector2 value, float divider) { return new FVector2(value.X / divider, value.Y / divider); }

        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }

    public struct FMatrix
    {
        /// <summary>
        /// XNA's Matrix holds sixteen entries; this one keeps only the 2D rotation and translation
        /// entries that Transform reads, so CreateRotationZ leaves the translation at zero.
        /// </summary>
        public float M11, M12, M21, M22, M41, M42;

        public static FMatrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new FMatrix { M11 = c, M12 = s, M21 = -s, M22 = c };
        }
    }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);

        public static float Clamp(float value, float min, float max) { return value > max ? max : value < min ? min : value; }
        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
        public static float Max(float value1, float value2) { return Math.Max(value1, value2); }
        public static float Min(float value1, float value2) { return Math.Min(value1, value2); }
        public static float ToDegrees(float radians) { return (float)(radians * (180.0 / Math.PI)); }
        public static float ToRadians(float degrees) { return (float)(degrees * (Math.PI / 180.0)); }

        // Into (-Pi, Pi].
        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, TwoPi);
            if (angle <= -Pi)
                angle += TwoPi;
            else if (angle > Pi)
                angle -= TwoPi;
            return angle;
        }
    }
}
