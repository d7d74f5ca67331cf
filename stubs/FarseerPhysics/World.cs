// Stands in for Farseer's World: force/impulse/damping integration, overlap contacts with OnCollision veto,
// push-apart of solid contacts, ray casts, AABB queries and point tests. No joints, no rotational dynamics.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        public FVector2 Gravity;
        private Dictionary<(Fixture, Fixture), Contact> _contacts = new Dictionary<(Fixture, Fixture), Contact>();

        public World(FVector2 gravity)
        {
            Gravity = gravity;
            BodyList = new List<Body>();
            ContactList = new List<Contact>();
        }

        public List<Body> BodyList { get; private set; }
        // The touching pairs found by the last Step, vetoed ones included (Enabled false).
        public List<Contact> ContactList { get; private set; }

        public void RemoveBody(Body body)
        {
            if (!BodyList.Remove(body))
                return;
            body._world = null;
            ContactList.RemoveAll(c => c.FixtureA.Body == body || c.FixtureB.Body == body);
        }

        /// <summary>
        /// Unlike Farseer, there are no velocity or position solver iterations, no sleeping and no
        /// continuous collision: each call integrates once, then pushes overlapping pairs apart
        /// once.
        /// </summary>
        public void Step(float dt)
        {
            foreach (Body b in BodyList)
            {
                if (b.Enabled && b.BodyType != BodyType.Static)
                {
                    if (b.BodyType == BodyType.Dynamic)
                    {
                        b._linearVelocity += (Gravity + b._force * b._invMass) * dt;
                        b._linearVelocity *= 1f / (1f + dt * b.LinearDamping);
                    }
                    b._position += b._linearVelocity * dt;
                }
                b._force = FVector2.Zero;
            }
            Collide();
        }

        private void Collide()
        {
            Sync();
            List<Contact> touching = new List<Contact>(), begun = new List<Contact>();
            for (int i = 0; i < BodyList.Count; i++)
            {
                Body a = BodyList[i];
                if (!a.Enabled)
                    continue;
                for (int j = i + 1; j < BodyList.Count; j++)
                {
                    Body b = BodyList[j];
                    if (!b.Enabled || (a.BodyType != BodyType.Dynamic && b.BodyType != BodyType.Dynamic))
                        continue;
                    foreach (Fixture fa in a.FixtureList)
                        foreach (Fixture fb in b.FixtureList)
                        {
                            FVector2 n;
                            float depth;
                            if ((fa.CollidesWith & fb.CollisionCategories) == 0 || (fb.CollidesWith & fa.CollisionCategories) == 0
                                || !AABB.TestOverlap(ref fa._aabb, ref fb._aabb) || !Overlap(fa, fb, out n, out depth))
                                continue;
                            Contact c;
                            if (!_contacts.TryGetValue((fa, fb), out c))
                            {
                                c = new Contact(fa, fb);
                                begun.Add(c);
                            }
                            c.Normal = n;
                            c.Depth = depth;
                            touching.Add(c);
                        }
                }
            }
            _contacts.Clear();
            foreach (Contact c in touching)
                _contacts[(c.FixtureA, c.FixtureB)] = c;
            ContactList = touching;
            // Handlers run once, when the contact begins; their verdict holds until the fixtures part.
            foreach (Contact c in begun)
                if (c.FixtureA.Body._world == this && c.FixtureB.Body._world == this)
                    c.Enabled = c.FixtureA.Notify(c.FixtureB, c) & c.FixtureB.Notify(c.FixtureA, c);
            foreach (Contact c in touching)
                Solve(c);
        }

        // Pushes the two bodies apart along the contact normal and removes their closing speed.
        private void Solve(Contact c)
        {
            // Farseer solves contacts iteratively and applies friction; this stub ignores friction
            // and corrects once, moving the bodies apart by 80% of the depth beyond a 0.005 slop,
            // split by inverse mass. Depth 0.105 between two bodies of inverse mass 1 gives 0.1 *
            // 0.8 / 2 = 0.04, so a moves 0.04 back along the normal and b moves 0.04 forward; a
            // closing normal speed is then reversed and scaled by the larger restitution.
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            float sum = a._invMass + b._invMass;
            if (!c.Enabled || c.FixtureA.IsSensor || c.FixtureB.IsSensor || a._world != this || b._world != this
                || !a.Enabled || !b.Enabled || sum <= 0f)
                return;
            FVector2 push = c.Normal * (Math.Max(c.Depth - 0.005f, 0f) * 0.8f / sum);
            a._position -= push * a._invMass;
            b._position += push * b._invMass;
            float vn = FVector2.Dot(b._linearVelocity - a._linearVelocity, c.Normal);
            if (vn < 0f)
            {
                float j = -(1f + Math.Max(a.Restitution, b.Restitution)) * vn / sum;
                a._linearVelocity -= c.Normal * (j * a._invMass);
                b._linearVelocity += c.Normal * (j * b._invMass);
            }
        }

        private void Sync()
        {
            foreach (Body b in BodyList)
                if (b.Enabled)
                    foreach (Fixture f in b.FixtureList)
                        f.Sync();
        }

        private IEnumerable<Fixture> Fixtures()
        {
            foreach (Body b in BodyList)
                if (b.Enabled)
                    foreach (Fixture f in b.FixtureList)
                        yield return f;
        }

        // Separating-axis test; the normal points from a to b.
        private static bool Overlap(Fixture a, Fixture b, out FVector2 normal, out float depth)
        {
            normal = FVector2.Zero;
            depth = float.MaxValue;
            if (!TestAxes(a, a, b, ref normal, ref depth) || !TestAxes(b, a, b, ref normal, ref depth))
                return false;
            if (a._wv == null || b._wv == null)
            {
                Fixture circle = a._wv == null ? a : b, other = circle == a ? b : a;
                FVector2 near = other._wc;
                if (other._wv != null)
                    foreach (FVector2 v in other._wv)
                        if (FVector2.DistanceSquared(v, circle._wc) < FVector2.DistanceSquared(near, circle._wc))
                            near = v;
                FVector2 axis = near - circle._wc;
                float len = axis.Length();
                if (len > Settings.Epsilon && !TestAxis(axis / len, a, b, ref normal, ref depth))
                    return false;
                if (depth == float.MaxValue)
                {
                    normal = FVector2.UnitX;
                    depth = a._r + b._r;
                }
            }
            if (FVector2.Dot(b._wc - a._wc, normal) < 0f)
                normal = -normal;
            return true;
        }

        private static bool TestAxes(Fixture f, Fixture a, Fixture b, ref FVector2 normal, ref float depth)
        {
            if (f._wn != null)
                foreach (FVector2 axis in f._wn)
                    if (!TestAxis(axis, a, b, ref normal, ref depth))
                        return false;
            return true;
        }

        private static bool TestAxis(FVector2 axis, Fixture a, Fixture b, ref FVector2 normal, ref float depth)
        {
            float minA, maxA, minB, maxB;
            Project(a, axis, out minA, out maxA);
            Project(b, axis, out minB, out maxB);
            float o = Math.Min(maxA - minB, maxB - minA);
            if (o <= 0f)
                return false;
            if (o < depth)
            {
                depth = o;
                normal = axis;
            }
            return true;
        }

        private static void Project(Fixture f, FVector2 axis, out float min, out float max)
        {
            if (f._wv == null)
            {
                float c = FVector2.Dot(f._wc, axis);
                min = c - f._r;
                max = c + f._r;
                return;
            }
            min = float.MaxValue;
            max = float.MinValue;
            foreach (FVector2 v in f._wv)
            {
                float d = FVector2.Dot(v, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        // Hits are reported nearest first. The callback gets (fixture, point, normal, fraction) and
        // returns -1 to skip the fixture, 0 to stop, a fraction to clip the ray there, 1 to go on.
        public void RayCast(Func<Fixture, FVector2, FVector2, float, float> callback, FVector2 point1, FVector2 point2)
        {
            // Farseer walks its broad-phase tree and reports hits in no set order, so a callback
            // there must clip the ray to find the nearest hit; this stub tests every enabled
            // fixture, sorts the hits nearest first and stops at the first hit beyond the clipped
            // fraction.
            Sync();
            List<(float fraction, Fixture fixture, FVector2 normal)> hits = new List<(float, Fixture, FVector2)>();
            foreach (Fixture f in Fixtures())
            {
                float fraction;
                FVector2 normal;
                if (f.RayCast(point1, point2, out fraction, out normal))
                    hits.Add((fraction, f, normal));
            }
            hits.Sort((x, y) => x.fraction.CompareTo(y.fraction));
            float max = 1f;
            foreach (var h in hits)
            {
                if (h.fraction > max)
                    break;
                float r = callback(h.fixture, point1 + (point2 - point1) * h.fraction, h.normal, h.fraction);
                if (r == 0f)
                    return;
                if (r > 0f)
                    max = r;
            }
        }

        // Fixtures whose bounds overlap aabb, in body order, at most maxCount of them.
        public void QueryAABB(Fixture[] buffer, int maxCount, ref AABB aabb, out int count)
        {
            Sync();
            count = 0;
            foreach (Fixture f in Fixtures())
            {
                if (count >= maxCount)
                    break;
                if (AABB.TestOverlap(ref f._aabb, ref aabb))
                    buffer[count++] = f;
            }
        }

        public Fixture TestPoint(FVector2 point)
        {
            Sync();
            foreach (Fixture f in Fixtures())
                if (f.TestPoint(point))
                    return f;
            return null;
        }
    }
}
