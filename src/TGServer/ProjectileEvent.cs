/*
 * Carries the data for one projectile: its timing, where and how strongly it hits, and which tank
 * owns it. The second constructor starts a new event from an earlier one's values.
 */
namespace TGServer {
    public class ProjectileEvent {
        public uint uid;
        public double createTime;
        public double delay;
        public Microsoft.Xna.Framework.FVector2 pos;
        public float radius;
        public float damage;
        public Libary.Tank owner;
        public bool isMine;
        public ProjectileEvent () {

        }

        public ProjectileEvent (ProjectileEvent previousProjectileEvent) {
            uid = previousProjectileEvent.uid;
            createTime = previousProjectileEvent.createTime;
            delay = previousProjectileEvent.delay;
            pos = previousProjectileEvent.pos;
            radius = previousProjectileEvent.radius;
            damage = previousProjectileEvent.damage;
            owner = previousProjectileEvent.owner;
        }
        public int type;

    }
}
