// Stands in for Farseer's Body, Fixture, Contact, Category and BodyType: plain 2D bodies without rotational dynamics.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    // A touching pair after the last World.Step. Enabled is false when an OnCollision handler vetoed it.
    public class Contact
    {
        internal FVector2 Normal;
        internal float Depth;

        internal Contact(Fixture a, Fixture b) { FixtureA = a; FixtureB = b; }

        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Always true here, because this stub keeps only pairs that touch. Farseer also keeps
        /// contacts for fixtures whose bounding boxes overlap while their shapes do not touch, and
        /// reports false for those.
        /// </summary>
        public bool IsTouching { get { return true; } }
    }
}

namespace FarseerPhysics.Dynamics
{
    // Returning false ignores the contact for as long as the two fixtures touch.
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    [Flags]
    public enum Category
    {
        None = 0,
        All = int.MaxValue,
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5, Cat7 = 1 << 6, Cat8 = 1 << 7,
        Cat9 = 1 << 8, Cat10 = 1 << 9, Cat11 = 1 << 10, Cat12 = 1 << 11, Cat13 = 1 << 12, Cat14 = 1 << 13, Cat15 = 1 << 14,
        Cat16 = 1 << 15, Cat17 = 1 << 16, Cat18 = 1 << 17, Cat19 = 1 << 18, Cat20 = 1 << 19, Cat21 = 1 << 20, Cat22 = 1 << 21,
        Cat23 = 1 << 22, Cat24 = 1 << 23, Cat25 = 1 << 24, Cat26 = 1 << 25, Cat27 = 1 << 26, Cat28 = 1 << 27, Cat29 = 1 << 28,
        Cat30 = 1 << 29, Cat31 = 1 << 30
    }

    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic
    }

    public class Body
    {
        internal World _world;
        internal FVector2 _position;
        internal FVector2 _force;
        internal float _invMass;
        private float _mass;
        private BodyType _bodyType;

        public FVector2 _linearVelocity;

        public Body(World world, FVector2 position = default(FVector2), float rotation = 0f, BodyType bodyType = BodyType.Static, object userdata = null)
        {
            FixtureList = new List<Fixture>();
            Enabled = true;
            _world = world;
            _position = position;
            Rotation = rotation;
            UserData = userdata;
            BodyType = bodyType;
            world.BodyList.Add(this);
        }

        public List<Fixture> FixtureList { get; private set; }
        public object UserData { get; set; }
        public bool Enabled { get; set; }
        public float Rotation { get; set; }
        public float LinearDamping { get; set; }
        public float Restitution { get; set; }
        public float Friction { get; set; }
        /// <summary>
        /// A plain value here, which ResetMassData leaves as it is. In Farseer it is the centre of
        /// mass: it is derived from the fixtures, and setting it shifts where the body's mass is
        /// centred.
        /// </summary>
        public FVector2 LocalCenter { get; set; }

        public event OnCollisionEventHandler OnCollision;
        internal OnCollisionEventHandler CollisionHandlers { get { return OnCollision; } }

        public BodyType BodyType
        {
            get { return _bodyType; }
            set { _bodyType = value; ResetMassData(); }
        }

        public FVector2 Position
        {
            get { return _position; }
            // Sets the field only. Farseer's Position setter goes through SetTransform, which also
            // has the contact manager look for new contacts.
            set { _position = value; }
        }

        public FVector2 LinearVelocity
        {
            get { return _linearVelocity; }
            set { _linearVelocity = value; }
        }

        // Only a dynamic body has mass; a mass of zero or less becomes 1.
        public float Mass
        {
            get { return _mass; }
            set
            {
                if (_bodyType != BodyType.Dynamic)
                    return;
                _mass = value > 0f ? value : 1f;
                _invMass = 1f / _mass;
            }
        }

        public Category CollisionCategories
        {
            set { foreach (Fixture f in FixtureList) f.CollisionCategories = value; }
        }

        // Mass from the fixtures' densities and areas.
        public void ResetMassData()
        {
            _mass = 0f;
            _invMass = 0f;
            float m = 0f;
            foreach (Fixture f in FixtureList)
                m += f.Shape.Density * f.Shape.Area;
            Mass = m;
        }

        public void ApplyForce(FVector2 force)
        {
            if (_bodyType == BodyType.Dynamic)
                _force += force;
        }

        public void ApplyLinearImpulse(FVector2 impulse)
        {
            if (_bodyType == BodyType.Dynamic)
                _linearVelocity += impulse * _invMass;
        }

        public void SetTransform(FVector2 position, float rotation)
        {
            _position = position;
            Rotation = rotation;
        }

        public void SetTransformIgnoreContacts(ref FVector2 position, float angle)
        {
            // Does the same as SetTransform here. In Farseer, SetTransform also has the contact
            // manager look for new contacts at once, and this variant skips that step.
            SetTransform(position, angle);
        }

        public Fixture CreateFixture(Shape shape, object userData = null)
        {
            Fixture f = new Fixture(this, shape, userData);
            FixtureList.Add(f);
            if (shape.Density > 0f)
                ResetMassData();
            return f;
        }

        public Body Clone(World world = null)
        {
            Body b = new Body(world ?? _world, _position, Rotation, _bodyType, UserData);
            foreach (Fixture f in FixtureList)
            {
                Fixture g = b.CreateFixture(f.Shape.Clone(), f.UserData);
                g.CollisionCategories = f.CollisionCategories;
                g.CollidesWith = f.CollidesWith;
                g.IsSensor = f.IsSensor;
            }
            b.Mass = _mass;
            b.LinearDamping = LinearDamping;
            b.Restitution = Restitution;
            b.Friction = Friction;
            b.LocalCenter = LocalCenter;
            return b;
        }
    }

    public class Fixture
    {
        // World geometry, refreshed by World before each use: polygon corners and outward
        // normals (null for a circle), centre, circle radius and bounds.
        internal FVector2[] _wv, _wn;
        internal FVector2 _wc;
        internal float _r;
        internal AABB _aabb;

        internal Fixture(Body body, Shape shape, object userData)
        {
            Body = body;
            Shape = shape;
            UserData = userData;
            CollisionCategories = Category.Cat1;
            CollidesWith = Category.All;
        }

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public object UserData { get; set; }
        public Category CollisionCategories { get; set; }
        public Category CollidesWith { get; set; }
        // A sensor reports contacts (OnCollision, World.ContactList) but never pushes.
        public bool IsSensor { get; set; }

        public event OnCollisionEventHandler OnCollision;

        // Calls this fixture's and its body's handlers; false if any of them vetoes.
        internal bool Notify(Fixture other, Contact c)
        {
            bool ok = true;
            foreach (OnCollisionEventHandler h in new[] { OnCollision, Body.CollisionHandlers })
                if (h != null)
                    foreach (OnCollisionEventHandler d in h.GetInvocationList())
                        ok &= d(this, other, c);
            return ok;
        }

        internal void Sync()
        {
            FMatrix rot = FMatrix.CreateRotationZ(Body.Rotation);
            CircleShape circle = Shape as CircleShape;
            if (circle != null)
            {
                _wv = _wn = null;
                _r = circle.Radius;
                _wc = FVector2.Transform(circle.Position, rot) + Body._position;
                _aabb = new AABB(_wc - new FVector2(_r), _wc + new FVector2(_r));
                return;
            }
            List<FVector2> v = ((PolygonShape)Shape).Vertices;
            int n = v.Count;
            if (_wv == null || _wv.Length != n)
            {
                _wv = new FVector2[n];
                _wn = new FVector2[n];
            }
            _r = 0f;
            _wc = FVector2.Zero;
            for (int i = 0; i < n; i++)
            {
                _wv[i] = FVector2.Transform(v[i], rot) + Body._position;
                _wc += _wv[i] / n;
            }
            _aabb = new AABB(_wv[0], _wv[0]);
            for (int i = 0; i < n; i++)
            {
                FVector2 e = _wv[(i + 1) % n] - _wv[i];
                float len = e.Length();
                _wn[i] = len > 0f ? new FVector2(e.Y / len, -e.X / len) : FVector2.Zero;
                _aabb.LowerBound = new FVector2(Math.Min(_aabb.LowerBound.X, _wv[i].X), Math.Min(_aabb.LowerBound.Y, _wv[i].Y));
                _aabb.UpperBound = new FVector2(Math.Max(_aabb.UpperBound.X, _wv[i].X), Math.Max(_aabb.UpperBound.Y, _wv[i].Y));
            }
        }

        internal bool TestPoint(FVector2 p)
        {
            if (_wv == null)
                return FVector2.DistanceSquared(p, _wc) <= _r * _r;
            for (int i = 0; i < _wv.Length; i++)
                if (FVector2.Dot(_wn[i], p - _wv[i]) > 0f)
                    return false;
            return true;
        }

        // The ray p1 + t(p2 - p1), 0 <= t <= 1, entering this fixture from outside.
        internal bool RayCast(FVector2 p1, FVector2 p2, out float fraction, out FVector2 normal)
        {
            FVector2 d = p2 - p1;
            fraction = 0f;
            normal = FVector2.Zero;
            if (_wv == null)
            {
                FVector2 s = p1 - _wc;
                float b = FVector2.Dot(s, s) - _r * _r, c = FVector2.Dot(s, d), rr = FVector2.Dot(d, d);
                float sigma = c * c - rr * b;
                if (b < 0f || sigma < 0f || rr < Settings.Epsilon)
                    return false;
                float t = -(c + (float)Math.Sqrt(sigma)) / rr;
                if (t < 0f || t > 1f)
                    return false;
                fraction = t;
                normal = s + d * t;
                normal /= normal.Length();
                return true;
            }
            float lower = 0f, upper = 1f;
            int index = -1;
            for (int i = 0; i < _wv.Length; i++)
            {
                float num = FVector2.Dot(_wn[i], _wv[i] - p1), den = FVector2.Dot(_wn[i], d);
                if (den == 0f)
                {
                    if (num < 0f)
                        return false;
                }
                else if (den < 0f && num < lower * den)
                {
                    lower = num / den;
                    index = i;
                }
                else if (den > 0f && num < upper * den)
                    upper = num / den;
                if (upper < lower)
                    return false;
            }
            if (index < 0)
                return false;
            fraction = lower;
            normal = _wn[index];
            return true;
        }
    }
}
