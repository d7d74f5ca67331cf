// Stands in for Farseer's BodyFactory and FixtureFactory (with the game's 9-argument CreateRectangle taking an offset).
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateCircle(World world, float radius, float density, FVector2 position, BodyType bodyType = BodyType.Static, object userData = null)
        {
            Body body = new Body(world, position, 0f, bodyType, userData);
            body.CreateFixture(new CircleShape(radius, density), userData);
            return body;
        }

        public static Body CreateRectangle(World world, float width, float height, float density, FVector2 position, float rotation = 0f, BodyType bodyType = BodyType.Static, object userData = null)
        {
            return CreateRectangle(world, width, height, density, position, rotation, FVector2.Zero, bodyType, userData);
        }

        // The rectangle's centre sits at offset in body coordinates.
        public static Body CreateRectangle(World world, float width, float height, float density, FVector2 position, float rotation, FVector2 offset, BodyType bodyType, object userData)
        {
            // Neither CreateRectangle overload nor CreateCircle checks sizes here. Farseer throws
            // ArgumentOutOfRangeException for a width, height or radius of zero or less.
            Body body = new Body(world, position, rotation, bodyType, userData);
            FixtureFactory.AttachPolygon(PolygonTools.CreateRectangle(width / 2f, height / 2f, offset, 0f), density, body, userData);
            return body;
        }
    }

    public static class FixtureFactory
    {
        public static Fixture AttachPolygon(Vertices vertices, float density, Body body, object userData = null)
        {
            return body.CreateFixture(new PolygonShape(vertices, density), userData);
        }
    }
}
