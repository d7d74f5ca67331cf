/*
 * Simulates a tank shell as a dynamic Farseer body in the room's physics world and turns it into a
 * ProjectileEvent on the room's fireList. A shell gets one impulse along the turret angle, then
 * explodes on first contact with anything but its own tank or another Cat3 body, or once its
 * summed update time reaches 1. Both triggers set willBeDestrory before calling Explosion, so
 * neither queues a second event; Destroy takes the body out of the world.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using TGServer.Server;
using Lidgren;
using Lidgren.Network;
using TGDataCommon;
using TGServer.Library;

namespace TGServer.Libary
{
    public class Bullet : Entity
    {
        public GameRoom currentRoom;
        public ProjectileData curProjectileData;
        public Tank tank;
        public Body body;
        public bool willBeDestrory = false;
        public bool sendCreate = false;
        public int bullettype;
        public float angle;
        public float positionY;
        public int ownerType;
        public int level;
        public FVector2 explosionPosition;

        /// <summary>
        /// Spawns a 0.2-radius circle at the tank body position plus (0, offset) rotated by the
        /// turret angle, then applies an impulse of 3 along that angle; at angle 0 with offset 0.5
        /// it starts at tank position + (0, 0.5) with impulse (3, 0).
        /// </summary>
        public Bullet(Tank owner, GameRoom room, float offset)
        {
            positionY = 0.2f;
            bullettype = 1;
            tank = owner;
            currentRoom = room;
            liveTime = 0;
            angle = owner.curTurretAngle;

            level = owner.curLEVEL;

            ownerType = tank.curTankData.tank_type;

            FVector2 direction = FVector2.UnitX * 3;
            FMatrix dirMat = FMatrix.CreateRotationZ(angle);
            direction = FVector2.Transform(direction, dirMat);

            FVector2 offsetV = new FVector2(0, offset);

            offsetV = FVector2.Transform(offsetV, dirMat);

            body = BodyFactory.CreateCircle(room.world, 0.2f, 1f, owner.tankbody.Position + offsetV, BodyType.Dynamic, this);
            body.LinearDamping = 1;
            body.CollisionCategories = Category.Cat3;
            body.OnCollision += OnCollision;
            body.ApplyLinearImpulse(direction);
        }

        private double liveTime;

        /// <summary>
        /// Creates no body and sets no tank or room; ownerType 90 makes Update return at once for
        /// this shell.
        /// </summary>
        public Bullet(Tank owner, GameRoom room, FVector2 explosionPos)
        {
            level = owner.curLEVEL;
            ownerType = 90;
            explosionPosition = explosionPos;

        }

        public Bullet(Tank owner, GameRoom room, int type, FVector2 size)
        {
            level = owner.curLEVEL;

            FVector2 direction;
            FVector2 offset;
            angle = owner.curTurretAngle;
            positionY = owner.curTankData.firepointY * owner.lastScale;
            bullettype = type;
            tank = owner;
            ownerType = tank.curTankData.tank_type;
            currentRoom = room;
            liveTime = 0;
            // The firepoint's Z and X become the local x and y, scaled by the tank's last scale
            // before the turret-angle rotation.
            offset = new FVector2(owner.curTankData.firepointZ, owner.curTankData.firepointX) * owner.lastScale;
            direction = FVector2.UnitX * 5;
            FMatrix dirMat = FMatrix.CreateRotationZ(angle);
            direction = FVector2.Transform(direction, dirMat);
            offset = FVector2.Transform(offset, dirMat);

            body = BodyFactory.CreateRectangle(room.world, size.X, size.Y, 1f, owner.tankbody.Position + offset, owner.curTurretAngle, BodyType.Dynamic, this);
            body.LinearDamping = 1;
            body.CollisionCategories = Category.Cat3;
            body.OnCollision += OnCollision;
            // Mass is fixed at 0.2 after the density-based mass is computed, so the impulse of 5
            // gives a starting speed of 5 / 0.2 = 25 whatever the size.
            body.ResetMassData();
            body.Mass = 0.2f;
            body.ApplyLinearImpulse(direction);
        }
        public void Update(double deltaTime)
        {
            if (ownerType == 90)
                return;

            liveTime += deltaTime;

            if (liveTime >= 1 && willBeDestrory == false)
            {
                willBeDestrory = true;
                Explosion();
            }
        }
        /// <summary>
        /// Returning false disables the contact, so the shell never bounces off anything; hits on
        /// the firing tank's body or on another Cat3 body are ignored.
        /// </summary>
        bool OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (willBeDestrory == false && fixtureB.Body != tank.tankbody && fixtureB.CollisionCategories != Category.Cat3)
            {
                willBeDestrory = true;
                Explosion();
            }
            return false;
        }
        public void Explosion()
        {
            ProjectileEvent pe = new ProjectileEvent();
            pe.owner = tank;
            pe.createTime = currentRoom.Now;
            pe.delay = 0;
            pe.uid = tank.uid;
            // Splash radius is a tenth of splashSize, so 20 gives 2; damage adds the upgrade
            // damage to the base damage.
            pe.radius = tank.curTankData.splashSize * 0.1f;
            pe.damage = tank.damage + tank.GetUpgradeDMG();
            pe.isMine = false;
            pe.pos = body.Position;
            pe.type = bullettype;
            currentRoom.fireList.Add(pe);
        }
        internal void Destroy()
        {
            currentRoom.world.RemoveBody(body);
        }
    }
}
