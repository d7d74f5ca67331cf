/*
 * Models one tank in a game room, human or bot: a Farseer body whose hull and strike-plate
 * fixtures scale with level, plus HP, EXP, upgrades, dash energy, ammo and timed item effects, all
 * drawn from the server's tank and level tables. Each tick Update turns input fields (isFire,
 * isDashBtn, curTargetAngle, lastMoveCommandTime) into heading, shots, pickups, dash, regeneration
 * and a movement force, then clears the one-tick flags. For bots the constructor builds a
 * behaviour tree that BotUpdate ticks, and its steps write those same inputs. NetWrite sends the
 * resulting state, and CheckLevelUP drives level-ups that resize the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TGServer.Server.Commands;
using TGServer.Server;
using TGServer.Library;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Vector2 = Microsoft.Xna.Framework.FVector2;
using Matrix = Microsoft.Xna.Framework.FMatrix;

namespace TGServer.Libary
{
    public class Tank : TGServer.Library.Entity
    {
        #region Property
        /// <summary>
        /// Room whose clock (Now), tuning constants and item manager every timer and rule in this
        /// class reads; it must be set before InitData runs.
        /// </summary>
        public GameRoom currentRoom;
        /// <summary>
        /// Row of the tank table for tankDataIdx, replaced by SetTankData; base speed, damage,
        /// reload, HP, size and fire point all come from it.
        /// </summary>
        public TGDataCommon.TankData curTankData = null;
        public string muid;
        public static float bodyWidth = 2f;
        public static float bodyHeight = 1.1f;
        public int tankDataIdx = 0;
        public int skinIdx = 0;
        /// <summary>
        /// Level counted from 1. levelNewData is indexed with curLEVEL - 1 for the current row and
        /// with curLEVEL for the next level's EXP need, so the value must stay between 1 and the
        /// table length.
        /// </summary>
        public int curLEVEL;

        /// <summary>
        /// Counts of stat upgrades taken; CheckLevelUP raises them from the bits of each new
        /// level's upgrade_mask.
        /// </summary>
        public int curUpgradLevel_DMG = 0;
        public int curUpgradLevel_HP = 0;
        public int curUpgradLevel_RELOAD = 0;
        public int curUpgradLevel_HPREGEN = 0;

        /// <summary>
        /// Sent in 8 bits by NetWrite; NetWrite_old sends 0 instead for values above 118.
        /// </summary>
        public int flagidx = 0;
        public int ver = 0;

        /// <summary>
        /// Kills scored. A bot that finds a target with 50 or more kills attacks it at once instead
        /// of going through the approach branch.
        /// </summary>
        public UInt32 killCount = 0;

        /// <summary>
        /// EXP gathered toward the next level; CheckLevelUP subtracts each level's need, so only
        /// the remainder is kept here.
        /// </summary>
        public int curEXP = 0;
        /// <summary>
        /// Applied hull heading in radians. Update moves it toward curTargetAngle (at once for
        /// players, eased for bots) and then forces the physics body to it.
        /// </summary>
        public float curAngle = 0f;
        public float curTurretAngle = 0f;
        /// <summary>
        /// Wanted heading, written by player commands or by the bot tree; Update wraps it into
        /// -π..π every tick.
        /// </summary>
        public float curTargetAngle = 0f;
        /// <summary>
        /// Sent as an 8-bit unit value by NetWrite; the constructor sets it to 1 for bots.
        /// </summary>
        public float curAccel = 0f;
        public float damage;
        public float speed;
        public float rotSpeed;
        public float turretRotSpeed = 0f;
        /// <summary>
        /// Dash energy. Its cap is DASH_TOTAL minus DASH_TOTAL_DOWN for each level above 1, so
        /// higher levels hold less.
        /// </summary>
        public float booster = 0f;
        public float radius;
        /// <summary>
        /// Seconds needed to add one round to the clip. Update resets it each tick from
        /// upgradedReloadTime before a reload item may override it.
        /// </summary>
        public double reloadTime;
        // The reload time without an item: the tank's base, or what the last reload upgrade made it.
        double upgradedReloadTime;
        /// <summary>
        /// Minimum gap between shots in seconds, before the level's upgrade_delay is added.
        /// </summary>
        public double fireDelayTime;
        public float hp;
        /// <summary>
        /// Percent of max HP restored every 0.1 s while hitTime is zero.
        /// </summary>
        public float HPRegen;
        
        /// <summary>
        /// Times in currentRoom.Now seconds.
        /// </summary>
        private double lastFireTime = 0f;
        private double lastReloadTime = 0f;
        private double lastHpRegenTime = 0f;

        private double lastDashTime = 0f;
        private double lastHitTime = 0f;

        World world;
        /// <summary>
        /// uids of tanks that hit this one since the start of the current Update; it is cleared
        /// first thing each tick.
        /// </summary>
        public HashSet<uint> HitSet = new HashSet<uint>();

        public Body tankbody = null;

        /// <summary>
        /// Per-tick inputs: Update reads isDashBtn and isFire and clears both before returning, so
        /// a held button must be reported again every tick. isDash is the dash state derived from
        /// them.
        /// </summary>
        internal bool isDashBtn = false;
        internal bool isDash = false;
        internal bool isFire = false;
        internal bool isDead = false;
        public double lastDeadTime = 0f;
        public double lastBotCommandTime = 0f;
        /// <summary>
        /// Update applies the movement force only within 0.4 s of this time or while dashing; the
        /// bot tree refreshes it on every tick.
        /// </summary>
        public double lastMoveCommandTime = 0f;
        public ulong lastInputSequence = 0;


        private readonly int MAXLEVEL = 65;

        public DateTime lastSpawnTime;

        public bool isBot = false;
        public bool isBoss = false;

        public bool isPlayerBoss = false;

        public bool isStartLevelUP = false;
        /// <summary>
        /// Bots read this to drop or skip tanks that are about to be removed.
        /// </summary>
        public bool willbedestroy = false;

        /// <summary>
        /// Bot memory: the tank or item being pursued, and the last tank that hit this one, which
        /// HitFromPlayer sets.
        /// </summary>
        public Tank AITargetTank = null;
        public Item AITargetItem = null;
        public Tank AILastHitPlayer = null;
        /// <summary>
        /// Room time before which the bot tree makes no new decision; AIAvoidCoolTime does the same
        /// for the obstacle ray.
        /// </summary>
        public double AICoolTime;
        public double AIAvoidCoolTime;
        /// <summary>
        /// Seconds until the bot may start another boost. Boosts start only once it has gone
        /// negative, and BotUpdate stops counting it down there.
        /// </summary>
        public float AIBoostCoolTime { get; private set; }
        /// <summary>
        /// Seconds of boost left; while positive, BotUpdate presses dash each tick and Update slows
        /// the bot's turning.
        /// </summary>
        public double AIBoostTime;
        public double lastAIRunTime;
        /// <summary>
        /// Turn rate factor for bots; it eases toward 5 while searching and toward 10 while
        /// chasing.
        /// </summary>
        public float AIFingerSpeed = 0f;
        private bool[] itemEffect = null;
        /// <summary>
        /// Index of the item applied during the current tick, or -1; sent by NetWrite.
        /// </summary>
        private int itemeffectIdx = -1;
        /// <summary>
        /// Held item index, or -1. lastItemTime is when it was picked up, and a timed item lasts
        /// until lastItemTime plus the item's time.
        /// </summary>
        public int lastItemIdx;
        public double lastItemTime = 0;
        double mineRangeTime = 0f;

        /// <summary>
        /// Percent chances and timing for bot decisions. Only the behaviour tree reads it, and a
        /// bot needs it non-null because the tree building reads its attack chances.
        /// </summary>
        public TGDataCommon.AIData aiData = null;
        AISTATE aiState = AISTATE.NORMAL;

        /// <summary>
        /// Built in the constructor for bots only and ticked by BotUpdate.
        /// </summary>
        public FluentBehaviourTree.IBehaviourTreeNode tree;

        /// <summary>
        /// Seconds of spawn protection left, counted down by Update. While it is positive the tank
        /// cannot fire through canFire and bots do not target it.
        /// </summary>
        public double invincibilityTime = 0f;
        public bool isInvincibility = false;
        float projectileRadiusOrigin;

        internal bool waitRemove = false;
        public bool firstUpgradeInfo = false;


        internal float curTurretTargetAngle;
        internal double lastTurretMoveCommandTime = 0f;
        /// <summary>
        /// Counted down by Update and clamped at zero; regeneration waits until it reaches zero.
        /// </summary>
        internal double hitTime = 0f;

        /// <summary>
        /// Rounds loaded, refilled one per reloadTime up to the tank's ammoclip.
        /// </summary>
        int curAmmoClip = 0;

        /// <summary>
        /// When set at firing time, the shot becomes a splash event at the muzzle; Update clears it
        /// at the end of every tick.
        /// </summary>
        public bool isHeadContact = false;

        #endregion

        #region method

        /// <summary>
        /// Set by UpgradeBody and SetBodyChange; the fire point and the item pickup radius are
        /// multiplied by it.
        /// </summary>
        public float lastScale = 1f;                        //최근 계산되어진 스케일

        /// <summary>
        /// Creates the tank and its physics body at newposition, then builds the decision tree for
        /// bots. InitData must run before UpgradeBody because the body size comes from curTankData
        /// and curLEVEL, which InitData and SetTankData fill in. A startHP above zero replaces the
        /// full HP that InitData gives. An isLoadBot tank starts without spawn protection; others
        /// get 5 s.
        /// </summary>
        public Tank(int tankID, int skinID, World w, Vector2 newposition, float startAngle, string usermuid, uint uid, bool isbot, GameRoom room,
            TGDataCommon.AIData aiLevelData = null, int startLevel = 1, int startkillCount = 0, float startHP = -1, 
            int startUpgradLevel_DMG = 0, int startUpgradLevel_HP = 0, int startUpgradLevel_RELOAD = 0, int startUpgradLevel_HPREGEN = 0,
            bool isLoadBot = false)
        {
            waitRemove = false;
            this.muid = usermuid;
            firstUpgradeInfo = false;

            if(isLoadBot == true)
            {
                invincibilityTime = 0;
            }
            else
            {
                invincibilityTime = 5;
            }

            this.uid = uid;
            this.isBot = isbot;
            this.tankDataIdx = tankID;
            this.skinIdx = skinID;
            this.aiData = aiLevelData;

            // Seven effect slots exist. Update sets slots 0, 2, 3 and 6, and NetWrite sends and
            // clears them.
            itemEffect = new bool[7];
            itemeffectIdx = -1;
            lastItemIdx = -1;

            this.currentRoom = room;
            this.world = w;

            InitData(startLevel, startkillCount, startUpgradLevel_DMG,
                startUpgradLevel_HP, startUpgradLevel_RELOAD, startUpgradLevel_HPREGEN);
            // All four angles start equal, so the first Update has no turn to make.
            curAngle = curTurretTargetAngle = curTurretAngle = curTargetAngle = startAngle;

            if (startHP > 0)
                hp = startHP;

            // UpgradeBody creates a new body only while tankbody is null.
            tankbody = null;

            
            UpgradeBody(curLEVEL, newposition);


            // Shared by every run of the tree's search step as the output buffer of the area
            // query, which fills at most 40 fixtures.
            Fixture[] fixtureBuffer = new Fixture[40];


            if (isBot == true)
            {
                // Bots start at the search turn rate and report curAccel 1.
                AIFingerSpeed = 5f;
                curAccel = 1f;

                #region BT

                FluentBehaviourTree.BehaviourTreeBuilder builder = new FluentBehaviourTree.BehaviourTreeBuilder();
                // The tree is a sequence. A state-check step sets aiState and returns Success only
                // when a state branch should run; the selector then runs the first branch whose
                // condition matches aiState. A Failure from the check skips the selector for this
                // tick.
                tree = builder
                .Sequence("seq")
                .Do(
                    "상태검사", t =>
                    {
                        // Refreshed every tick so Update keeps applying the bot's movement force.
                        lastMoveCommandTime = currentRoom.Now;
                        #region RAY

                        // Obstacle avoidance runs at most every 0.3 s. The ray starts at the body
                        // and reaches one unit along the heading plus the current velocity, so a
                        // faster bot looks further ahead.
                        if (AIAvoidCoolTime < currentRoom.Now)
                        {
                            Vector2 rayDir = Vector2.UnitX;
                            var rayDirMat = Matrix.CreateRotationZ(curAngle);
                            rayDir = Vector2.Transform(rayDir, rayDirMat);
                            rayDir = rayDir + tankbody.LinearVelocity;



                            bool rayHit = false;
                            this.world.RayCast(
                                (f, p, n, fr) =>
                                {

                                    // Only Cat1 (tanks) and Cat2 fixtures steer the bot; any other
                                    // fixture returns -1, which skips it and lets the cast go on.
                                    if (f.CollisionCategories == Category.Cat2 ||
                                        f.CollisionCategories == Category.Cat1)
                                    {
                                        // The tank being chased is not treated as an obstacle.
                                        if (AITargetTank != null && AITargetTank.tankbody == f.Body)
                                        {
                                            return -1;
                                        }


                                        // Default escape direction: from the body toward the hit
                                        // point pushed out along the surface normal. If a Cat2 hit
                                        // lies within the nearer half of the ray, the normal alone
                                        // is used, turning straight away from the surface.
                                        Vector2 v = p + n - tankbody.Position;
                                        if (fr < 0.5f)
                                        {
                                            if (f.CollisionCategories == Category.Cat2)
                                            {
                                                v = n;
                                            }
                                        }

                                        // Another tank in the way turns the bot 45 degrees left or
                                        // right at random.
                                        if (f.CollisionCategories == Category.Cat1)
                                        {
                                            curTargetAngle = curTargetAngle + (float)(Math.PI / 4) *
                                             (TGServer.Library.Utils.GeneralFunctions.GetRandomInt(2) == 0 ? -1 : 1);
                                        }
                                        else
                                        {
                                            curTargetAngle = (float)MathUtils.VectorAngle(Vector2.UnitX, v);
                                        }
                                        rayHit = true;

                                        // Returning 0 ends the cast at the first obstacle handled.
                                        return 0;
                                    }
                                    return -1;
                                },
                                tankbody.Position,
                                tankbody.Position + rayDir);

                            // An avoidance turn takes this tick, and decisions wait.
                            if (rayHit == true)
                            {
                                lastMoveCommandTime = currentRoom.Now;
                                AIAvoidCoolTime = currentRoom.Now + 0.3;
                                
                                return FluentBehaviourTree.BehaviourTreeStatus.Failure;
                            }
                        }

                        #endregion RAY
                        #region add Event per check Time

                        // Decisions are throttled to one per AI_check * 0.25 seconds: with
                        // AI_check 4 the bot decides at most once a second. lastAIRunTime only
                        // moves when a decision runs.
                        if (aiData.AI_check * 0.25f > (currentRoom.Now - lastAIRunTime))
                        {
                            return FluentBehaviourTree.BehaviourTreeStatus.Failure;
                        }
                        lastAIRunTime = currentRoom.Now;
                        // A cooldown set by a branch holds off the next decision.
                        if(AICoolTime > currentRoom.Now)
                        {
                            return FluentBehaviourTree.BehaviourTreeStatus.Failure;
                        }

                        #endregion


                        #region find Enemy
                        // An invincible bot neither reacts to hits nor seeks enemies, so it can
                        // only go for items or wander.
                        if (!isInvincibility)
                        {
                            // Within 0.1 s of a hit, d_check is the percent chance to switch to
                            // HIT: with d_check 40 this passes whenever the draw is 0.4 or less.
                            if (lastHitTime + 0.1 >= currentRoom.Now)
                            {
                                if (aiData.d_check / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                                {
                                    aiState = AISTATE.HIT;
                                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                                }
                            }

                            // A branch already in progress keeps running until it sets aiState
                            // back to NORMAL.
                            if (aiState != AISTATE.NORMAL)
                            {
                                return FluentBehaviourTree.BehaviourTreeStatus.Success;
                            }

                            #region find Enemy



                            AIFingerSpeed = MathHelper.Lerp(AIFingerSpeed, 5f, t.deltaTime);


                            // Searches a 16 by 16 box centred on the tank. The first live,
                            // non-invincible tank other than this one becomes the target; if none
                            // is found, an earlier AITargetTank stays.
                            AABB aabb = new AABB(tankbody.Position, 16f, 16f);
                            int count = 0;
                            world.QueryAABB(fixtureBuffer, 40, ref aabb, out count);
                            for (int i = 0; i < count; ++i)
                            {
                                if (fixtureBuffer[i] != null)
                                {
                                    if (fixtureBuffer[i].CollisionCategories == Category.Cat1)
                                    {
                                        Tank otherTank = fixtureBuffer[i].Body.UserData as Tank;
                                        if(otherTank != null)
                                        {
                                            if ((otherTank.isDead == false) && (otherTank.uid != this.uid) && (otherTank.willbedestroy == false) && (otherTank.isInvincibility == false))
                                            {
                                                AITargetTank = otherTank;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }


                            // Targets with at least 50 kills are attacked straight away; others go
                            // through ENEMY_FIND, which may ignore or flee from them first.
                            if (AITargetTank != null)
                            {
                                if (AITargetTank.willbedestroy == false)
                                {
                                    // BT part
                                    if (AITargetTank.killCount >= 50f)
                                    {
                                        aiState = AISTATE.ATTACK;

                                    }
                                    else
                                    {
                                        aiState = AISTATE.ENEMY_FIND;
                                    }

                                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                                }
                            }
                            #endregion find Enemy
                        }
                        #endregion


                        #region finditem

                        // With no enemy chosen, a nearby item that is not being removed becomes
                        // the goal.
                        AITargetItem = currentRoom._itemManager.FindNearItem(tankbody.Position, 10f, 2f);
                        if (AITargetItem != null)
                        {
                            if (AITargetItem.willBeDestroy == false)
                            {
                                aiState = AISTATE.ITEM_FIND;
                                return FluentBehaviourTree.BehaviourTreeStatus.Success;
                            }
                            else
                            {
                                AITargetItem = null;
                            }
                        }


                        // Otherwise t_ignore is the percent chance to turn to a random heading and
                        // hold it for 0.5 s.
                        if (aiData.t_ignore / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                        {
                            curTargetAngle = TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * MathHelper.TwoPi;
                            lastMoveCommandTime = currentRoom.Now;
                            AICoolTime = currentRoom.Now + 0.5f;
                            return FluentBehaviourTree.BehaviourTreeStatus.Failure;
                        }
                        #endregion


                        return FluentBehaviourTree.BehaviourTreeStatus.Failure;
                    }
                ).Selector("sel")
                .Sequence("seq")
                .Condition(
                    "상태검사", t => aiState == AISTATE.MINE_FIND
                )
                .Splice(CreateSubTree_AIMine())
                .End()
                .Sequence("seq")
                .Condition(
                    "상태검사", t => aiState == AISTATE.ENEMY_FIND
                )
                .Splice(CreateSubTree_AIEnemyFind())
                .End()
                .Sequence("seq")
                .Condition(
                    "상태검사", t => aiState == AISTATE.ITEM_FIND
                )
                .Splice(CreateSubTree_AIItemFind())
                .End()
                .Sequence("seq")
                .Condition(
                    "상태검사", t => aiState == AISTATE.HIT
                )
                .Splice(CreateSubTree_AIEnemyAttacked())
                .End()
                .Sequence("seq")
                .Condition(
                    "상태검사", t => aiState == AISTATE.ATTACK
                )
                .Splice(CreateSubTree_AIEnemyAttack(aiData.d_attack))
                .End()
                .Sequence("seq")
                .Condition(
                    "상태검사", t => aiState == AISTATE.ATTACK_HIT
                )
                .Splice(CreateSubTree_AIEnemyAttack(aiData.c_attack))
                .End()
                .End()
                .End()
                .Build();
                #endregion BT
            }
        }

        /// <summary>
        /// Replaces the physics body at its current position and heading with a freshly made one,
        /// so velocity starts from zero. Bosses get a fixed 4.6 by 3 hull with mass 10; others get
        /// the tank data size scaled by level as in UpgradeBody, with mass 1. The strike plate is
        /// added last, so it stays fixture 1 as UpgradeBody expects.
        /// </summary>
        internal void SetBodyChange()
        {
            Vector2 newposition = this.tankbody.Position;
            // Hull length, width and centre; a boss keeps these, others take them from tank data.
            var bodyCenter = Vector2.Zero;
            float realbodyHeight = 4.6f;
            float realbodyWidth = 3f;


            // Cleared so the removed body no longer refers to this tank.
            tankbody.UserData = null;
            this.world.RemoveBody(tankbody);
            if (isBoss || isPlayerBoss)
            {
                this.tankbody = FarseerPhysics.Factories.BodyFactory.CreateRectangle(
                    this.world,
                    realbodyHeight, realbodyWidth,
                    1f,
                    newposition, this.curAngle,
                    BodyType.Dynamic,
                    this);

                this.tankbody.ResetMassData();
                this.tankbody.Mass = 10;
            }
            else
            {
                bodyCenter = new Vector2(this.curTankData.centerZ, this.curTankData.centerX);     // +X is forward, +Y is left
                realbodyHeight = this.curTankData.sizeHeight;
                realbodyWidth = this.curTankData.sizeWidth;

                float scaleMax = currentRoom.TANK_SIZE_MAX / 100f;
                // Scale grows linearly with level: with TANK_SIZE_MAX 200, level 49 gives 2 and
                // level 1 about 1.02; levels above 49 scale further still.
                lastScale = curLEVEL / 49f * (scaleMax - 1) + 1;
                realbodyHeight *= lastScale;
                realbodyWidth *= lastScale;



                this.tankbody = FarseerPhysics.Factories.BodyFactory.CreateRectangle(
                    this.world,
                    realbodyHeight, realbodyWidth,
                    1f,
                    newposition, this.curAngle, bodyCenter,
                    BodyType.Dynamic,
                    this);
                this.tankbody.ResetMassData();
                // LocalCenter is forced to zero after the mass reset so the body turns about its
                // origin rather than about the offset hull centre.
                this.tankbody.LocalCenter = Vector2.Zero;
                // Mass is fixed after ResetMassData, so the same force moves small and large tanks
                // alike.
                this.tankbody.Mass = 1;
            }
            
            // Damping, bounce, friction and the tank category are the same for every body this
            // class makes.
            this.tankbody.LinearDamping = 6f;
            this.tankbody.Restitution = 0.5f;
            this.tankbody.Friction = 0.5f;
            this.tankbody.CollisionCategories = Category.Cat1;
            // The strike plate as UpgradeBody attaches it, as fixture 1 that a level-up resizes; with
            // density 0 it leaves the mass set above.
            bodyCenter.X += realbodyHeight * 0.5f + realbodyWidth * 0.25f;
            Fixture fix = FixtureFactory.AttachPolygon(PolygonTools.CreateRectangle(realbodyWidth * 0.25f, realbodyHeight * 0.5f, bodyCenter, 0), 0, this.tankbody, this);
            fix.CollisionCategories = Category.Cat10;
            fix.CollidesWith = Category.Cat1;
            fix.IsSensor = true;
        }
        /// <summary>
        /// Sizes the tank's body for level. The first call creates it; later calls reshape the
        /// existing fixtures in place, so the body keeps its position and velocity. It relies on
        /// FixtureList[0] being the hull and [1] the strike plate, the order in which both this
        /// method and SetBodyChange attach them.
        /// </summary>
        void UpgradeBody(int level, Vector2 newposition)
        {
            var bodyCenter = new Vector2(this.curTankData.centerZ, this.curTankData.centerX);     // +X is forward, +Y is left
            float realbodyHeight = this.curTankData.sizeHeight;
            float realbodyWidth = this.curTankData.sizeWidth;

            float scaleMax = currentRoom.TANK_SIZE_MAX / 100f;

            // Same level scale as SetBodyChange; it is stored so Update can scale the fire point
            // and pickup radius.
            lastScale = level / 49f * (scaleMax - 1) + 1;

            realbodyHeight *= lastScale;
            realbodyWidth *= lastScale;


            if (this.tankbody == null)
            {
                Body newBody = tankbody == null
                  ? new Body(world, newposition, curAngle, BodyType.Dynamic, this)
                  : tankbody.Clone(this.world);


                newBody.Position = newposition;

                // Hull: half extents are half the length along X (forward) and half the width
                // along Y, centred on the data's offset.
                Vertices vertices = PolygonTools.CreateRectangle(realbodyHeight * 0.5f, realbodyWidth * 0.5f, bodyCenter, 0);
                FixtureFactory.AttachPolygon(vertices, 1, newBody);

                bodyCenter.X += realbodyHeight * 0.5f + realbodyWidth * 0.25f;                                                // 타격판의 cetner도 변경한다.

                Vertices plateVertices = PolygonTools.CreateRectangle(realbodyWidth * 0.25f, realbodyHeight * 0.5f, bodyCenter, 0);     // 타격판을 만들고

                // Worked example: hull length 4, width 2, centre 0 put the hull from X -2 to 2 and
                // the plate centre at X 2.5 with half-length 0.5, so the plate spans X 2 to 3 just
                // ahead of the nose.
                Fixture fix = FixtureFactory.AttachPolygon(plateVertices, 1, newBody, this);

                //--------------------------------
                // assign to original body
                if (this.tankbody != null)
                {
                    this.world.RemoveBody(this.tankbody);
                }
                this.tankbody = newBody;
                this.tankbody.ResetMassData();
                this.tankbody.LocalCenter = Vector2.Zero;
                this.tankbody.LinearDamping = 6f;
                this.tankbody.Restitution = 0.5f;
                this.tankbody.Friction = 0.5f;
                // The hull collides as Cat1 (tank); the plate is a Cat10 sensor that only reports
                // overlaps with tanks and pushes nothing.
                this.tankbody.CollisionCategories = Category.Cat1;
                fix.CollisionCategories = Category.Cat10;                           // 타격판은 뭐랑 충돌하니
                fix.CollidesWith = Category.Cat1;                                   // 타격판은 누구하고 충돌하니
                fix.IsSensor = true;
                //--------------------------------
                this.tankbody.Mass = 1;
            }
            else
            {
               
                Vertices vertices = PolygonTools.CreateRectangle(realbodyHeight * 0.5f, realbodyWidth * 0.5f, bodyCenter, 0);     // 바디를 매우고
                bodyCenter.X += realbodyHeight * 0.5f + realbodyWidth * 0.25f;                                                // 타격판의 cetner도 변경한다.



                Vertices plateVertices = PolygonTools.CreateRectangle(realbodyWidth * 0.25f, realbodyHeight * 0.5f, bodyCenter, 0);     // 타격판을 만들고


                //--------------------------------
                // assign to original body
                PolygonShape hullShape = tankbody.FixtureList[0].Shape as PolygonShape;
                // Vertices are assigned on the existing shapes, so both fixtures keep their
                // categories and the plate stays a sensor.
                hullShape.Vertices = vertices;

                PolygonShape plateShape = tankbody.FixtureList[1].Shape as PolygonShape;
                plateShape.Vertices = plateVertices;

                // Mass is recomputed from the new shapes and then pinned back to 1.
                this.tankbody.ResetMassData();
                this.tankbody.LinearDamping = 6f;
                this.tankbody.Restitution = 0.5f;
                this.tankbody.Friction = 0.5f;
                this.tankbody.Mass = 1;
            }
        }
        /// <summary>
        /// MINE_FIND branch: m_ignore is the chance to disregard it and return to NORMAL with a 0.5
        /// s cooldown; otherwise the bot heads for the map centre. atan2(x, -y) is the angle of the
        /// vector turned +90 degrees, so subtracting 1.5π points opposite the vector: a bot at (10,
        /// 0) gets -π, facing the origin.
        /// </summary>
        FluentBehaviourTree.IBehaviourTreeNode CreateSubTree_AIMine()
        {
            #region Mine
            FluentBehaviourTree.BehaviourTreeBuilder builderTree = new FluentBehaviourTree.BehaviourTreeBuilder();
            var tree = builderTree.Sequence("지뢰탐색")
            .Do(
                "지뢰무시확률", t =>
                {
                    if (aiData.m_ignore / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                    {
                        AICoolTime = currentRoom.Now + 0.5f;
                        aiState = AISTATE.NORMAL;
                        // Running stops the sequence before the avoid step; the state is already
                        // NORMAL, so the next decision starts fresh.
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }
                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                }
            )
            .Do(
                "지뢰회피", t =>
                {
                    curTargetAngle = (float)System.Math.Atan2(tankbody.Position.X, -tankbody.Position.Y) - MathHelper.Pi * 1.5f;
                    lastMoveCommandTime = currentRoom.Now;
                    AICoolTime = currentRoom.Now + 0.5f;
                    aiState = AISTATE.NORMAL;
                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                }
            )
            .End()
            .Build();
            #endregion Mine
            return tree;
        }
        /// <summary>
        /// ENEMY_FIND branch: checks the target, may ignore it (f_ignore) or flee (f_run), then, if
        /// the target is alive and within 8 units, switches to ATTACK and runs the chase-and-fire
        /// steps with c_attack.
        /// </summary>
        FluentBehaviourTree.IBehaviourTreeNode CreateSubTree_AIEnemyFind()
        {
            #region EnemyFind
            FluentBehaviourTree.BehaviourTreeBuilder builderTree = new FluentBehaviourTree.BehaviourTreeBuilder();
            var tree = builderTree.Sequence("적탐색")
            .Do(
                "적무시", t =>
                {
                    if (AITargetTank == null)
                    {
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }
                    if(AITargetTank.willbedestroy == true)
                    {
                        AITargetTank = null;
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }

                    // Each dropped target also sets a 1 s cooldown before the next decision.
                    if (aiData.f_ignore / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                    {
                        AICoolTime = currentRoom.Now + 1;
                        AITargetTank = null;
                        aiState = AISTATE.NORMAL;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }



                    // Fleeing applies the same atan2 form to the offset toward the target, giving
                    // the heading straight away from it: a target 4 units along +X gives -π.
                    if (aiData.f_run / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                    {
                        var subv = AITargetTank.tankbody.Position - tankbody.Position;
                        curTargetAngle = (float)System.Math.Atan2(subv.X, -subv.Y) - MathHelper.Pi * 1.5f;
                        lastMoveCommandTime = currentRoom.Now;
                        AICoolTime = currentRoom.Now + 1;
                        AITargetTank = null;
                        aiState = AISTATE.NORMAL;

                        // A flee may add a boost of 2.5 plus 2.5 times the draw seconds, only when
                        // the boost cooldown has run out and f_booster passes.
                        if (AIBoostCoolTime < 0)
                        {
                            if(aiData.f_booster / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                            {
                                AIBoostTime = TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 2.5f + 2.5f;
                            }
                        }

                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }


                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                }
            )
             .Do(
                "타겟검사", t =>
                {
                    
                    var pos = tankbody.Position;

                    if (AITargetTank != null)
                    {
                        if (AITargetTank.willbedestroy == true)
                        {
                            AITargetTank = null;
                            aiState = AISTATE.NORMAL;
                            AICoolTime = currentRoom.Now + 1;
                            return FluentBehaviourTree.BehaviourTreeStatus.Running;
                        }

                        // DistanceSquared below 64 means closer than 8 units.
                        if (AITargetTank.isDead == false && AITargetTank.uid != this.uid && Vector2.DistanceSquared(AITargetTank.tankbody.Position, pos) < 64)
                        {
                            aiState = AISTATE.ATTACK;

                            return FluentBehaviourTree.BehaviourTreeStatus.Success;
                        }
                        else
                        {

                            AICoolTime = currentRoom.Now + 1;
                            AITargetTank = null;
                            aiState = AISTATE.NORMAL;
                            return FluentBehaviourTree.BehaviourTreeStatus.Running;
                        }

                    }
                    else
                    {
                        aiState = AISTATE.ATTACK;

                        return FluentBehaviourTree.BehaviourTreeStatus.Success;
                    }
                }
            )
            .Splice(CreateSubTree_AIEnemyAttack(aiData.c_attack))
            .End()
            .Build();
            #endregion EnemyFind
            return tree;
        }
        /// <summary>
        /// HIT branch: reacts to the last attacker. d_run is the chance to flee from it (with a
        /// d_booster chance of boosting); otherwise it becomes the target in state ATTACK_HIT and
        /// the chase-and-fire steps run with d_attack.
        /// </summary>
        FluentBehaviourTree.IBehaviourTreeNode CreateSubTree_AIEnemyAttacked()
        {
            #region CreateSubTree_AIEnemyAttacked
            FluentBehaviourTree.BehaviourTreeBuilder builderTree = new FluentBehaviourTree.BehaviourTreeBuilder();
            var tree = builderTree.Sequence("적공격")
             .Do(
                "적무시", t =>
                {
                    if (AILastHitPlayer == null)
                    {
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }
                    if (AILastHitPlayer.willbedestroy == true)
                    {
                        AILastHitPlayer = null;
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }

                    if (aiData.d_run / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                    {
                        var subv = AILastHitPlayer.tankbody.Position - tankbody.Position;
                        curTargetAngle = (float)System.Math.Atan2(subv.X, -subv.Y) - MathHelper.Pi * 1.5f;
                        lastMoveCommandTime = currentRoom.Now;
                        AILastHitPlayer = null;
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;


                        if (AIBoostCoolTime < 0)
                        {
                            if (aiData.d_booster / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                            {
                                AIBoostTime = TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 2.5f + 2.5f;
                            }
                        }
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }
                    else
                    {
                        AITargetTank = AILastHitPlayer;

                        aiState = AISTATE.ATTACK_HIT;
                    }
                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                }
            )

            .Splice(CreateSubTree_AIEnemyAttack(aiData.d_attack))
            .End()
            .Build();
            #endregion CreateSubTree_AIEnemyAttacked
            return tree;
        }
        /// <summary>
        /// Chase-and-fire steps shared by the enemy branches; _attack is the percent chance to try
        /// a shot on each firing step.
        /// </summary>
        FluentBehaviourTree.IBehaviourTreeNode CreateSubTree_AIEnemyAttack(float _attack)
        {
            #region CreateSubTree_AIEnemyAttack
            FluentBehaviourTree.BehaviourTreeBuilder builderTree = new FluentBehaviourTree.BehaviourTreeBuilder();


            var tree = builderTree.Sequence("적추격")
             .Do(
                "적추격", t =>
                {
                    // The turn rate eases toward 10, twice as fast as the search easing toward 5.
                    AIFingerSpeed = MathHelper.Lerp(AIFingerSpeed, 10f, t.deltaTime * 2f);


                    if (AITargetTank == null)
                    {
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }
                    if (AITargetTank.willbedestroy == true)
                    {
                        AITargetTank = null;
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }


                    // c_ignore is the chance to give up. When the chase began from being hit, the
                    // bot also turns away from the target as it leaves.
                    if (aiData.c_ignore / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                    {
                        if (aiState == AISTATE.ATTACK_HIT)
                        {
                            var subv = AITargetTank.tankbody.Position - tankbody.Position;
                            curTargetAngle = (float)System.Math.Atan2(subv.X, -subv.Y) - MathHelper.Pi * 1.5f;
                            lastMoveCommandTime = currentRoom.Now;
                        }

                        AITargetTank = null;
                        aiState = AISTATE.NORMAL;
                        AICoolTime = currentRoom.Now + 1;

                        if (AIBoostCoolTime < 0)
                        {
                            if (aiData.f_booster / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                            {
                                AIBoostTime = TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 2.5f + 2.5f;
                            }
                        }

                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }



                    var dirVal = AITargetTank.tankbody.Position - tankbody.Position;
                    // Aims straight at the target and may start a boost; the chase goes on until
                    // the gap is under a distance drawn each tick between 7 and 12.
                    curTargetAngle = (float)MathUtils.VectorAngle(Vector2.UnitX, dirVal);
                    lastMoveCommandTime = currentRoom.Now;
                    if(AIBoostCoolTime < 0)
                    {
                        if (aiData.c_booster / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                        {
                            AIBoostTime = TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 2.5f + 2.5f;
                        }
                    }



                    // Close enough: the boost stops and the firing step runs.
                    if (dirVal.Length() < TGServer.Library.Utils.GeneralFunctions.GetRandomFloat(7, 12))
                    {
                        AIBoostTime = 0;
                        return FluentBehaviourTree.BehaviourTreeStatus.Success;
                    }


                    return FluentBehaviourTree.BehaviourTreeStatus.Running;
                }
            )
            .Do(
                "적공격", t =>
                {
                    // AIFire still goes through canFire, so a passing draw fires only when the
                    // delay and spawn protection allow.
                    if (_attack/100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                    {
                        AIFire(currentRoom);

                    }

                    // Half the time the next decision is held off for 0.5 s.
                    if(TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() > 0.5f)
                    {
                        AICoolTime = currentRoom.Now + 0.5f;
                    }


                    // This step never returns Success, so aiState stays as it is and the state
                    // check keeps sending later ticks back to this branch.
                    return FluentBehaviourTree.BehaviourTreeStatus.Running;
                }
            )
            .End()
            .Build();
            #endregion CreateSubTree_AIEnemyAttack
            return tree;
        }
        /// <summary>
        /// ITEM_FIND branch: e_ignore is the chance to skip the item. The item must still exist and
        /// be within 8 units; then the bot steers toward it and rechecks after 0.1 s.
        /// </summary>
        FluentBehaviourTree.IBehaviourTreeNode CreateSubTree_AIItemFind()
        {
            #region CreateSubTree_AIItemFind
            FluentBehaviourTree.BehaviourTreeBuilder builderTree = new FluentBehaviourTree.BehaviourTreeBuilder();
            var tree = builderTree.Sequence("아이템탐색")
            .Do(
                "아이템무시", t =>
                {
                    if (aiData.e_ignore / 100f >= TGServer.Library.Utils.GeneralFunctions.GetRandomFloat())
                    {
                        AICoolTime = currentRoom.Now + 1;
                        aiState = AISTATE.NORMAL;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }

                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                }
            )

            .Do(
                "아이템탐색", t =>
                {
                    var pos = tankbody.Position;

                    if (AITargetItem != null)
                    {
                        if (AITargetItem.willBeDestroy == false && Vector2.DistanceSquared(AITargetItem.position, pos) < 64)
                        {
                            return FluentBehaviourTree.BehaviourTreeStatus.Success;
                        }
                        else
                        {
                            AICoolTime = currentRoom.Now + 1;
                            AITargetItem = null;
                            aiState = AISTATE.NORMAL;
                            return FluentBehaviourTree.BehaviourTreeStatus.Running;
                        }
                    }
                    else
                    {
                        aiState = AISTATE.NORMAL;
                        return FluentBehaviourTree.BehaviourTreeStatus.Running;
                    }
                }
            )
            .Do(
                "아이템추적", t =>
                {
                    // Offset from the item to the tank, so the atan2 form, which points opposite
                    // its vector, aims at the item.
                    var subv = tankbody.Position - AITargetItem.position;
                    var lookAngle = (float)System.Math.Atan2(subv.X, -subv.Y) - MathHelper.Pi * 1.5f;
                    AICoolTime = currentRoom.Now + 0.1;
                    curTargetAngle = lookAngle;
                    lastMoveCommandTime = currentRoom.Now;
                    return FluentBehaviourTree.BehaviourTreeStatus.Success;
                }
            )
            .End()
            .Build();
            #endregion CreateSubTree_AIItemFind
            return tree;
        }

        /// <summary>
        /// Loads the base stats of tank table row tankIdx, undoing item boosts and upgrade effects
        /// on reload and regeneration. HP is only cut down to the row's base hp, never raised. A
        /// boss row forces level 65, heals to full and tells the room.
        /// </summary>
        public void SetTankData(int tankIdx)
        {
            tankDataIdx = tankIdx;
            curTankData = this.currentRoom._server.GameDataContainer.tankData[tankDataIdx];

            if (curTankData.t_type == "boss")
                isBoss = true;
            else
                isBoss = false;

            radius = (float)curTankData.radius;
            speed = curTankData.moveSpeed;
            damage = curTankData.damage;
            // turretSpeed is converted from degrees, and rotSpeed is that rate times
            // turrningSpeed.
            turretRotSpeed = MathHelper.ToRadians(curTankData.turretSpeed); 
            rotSpeed = turretRotSpeed * curTankData.turrningSpeed; 
            
            HPRegen = (float)curTankData.hpRegenSpeed;

            reloadTime = upgradedReloadTime = curTankData.reloadSpeed;
            fireDelayTime = curTankData.firedelay;

            if (hp > (int)curTankData.hp)
            {
                hp = (int)curTankData.hp;
            }

            if (isBoss)
            {
                curLEVEL = 65;
                AddHP(GetMaxHP());

                currentRoom.OnUpgadeInfo(this);
            }
        }

        #region FUNCTION

        /// <summary>
        /// Resets progress for a spawn: level, kills and upgrade counts from the arguments, EXP to
        /// 0, full HP, timers to now and dash energy to the level's cap. SetTankData runs after
        /// curLEVEL is set, so a boss row can override the level, and before HP is filled, so
        /// GetMaxHP uses the new row.
        /// </summary>
        private void InitData(int startLevel = 1, int startKillCount = 0, int startUpgradLevel_DMG = 0,
            int startUpgradLevel_HP = 0, int startUpgradLevel_RELOAD = 0, int startUpgradLevel_HPREGEN = 0)
        {
            this.aiState = AISTATE.NORMAL;

            AITargetItem = null;
            AITargetTank = null;

            this.killCount = Convert.ToUInt32(startKillCount);
            this.curLEVEL = startLevel;
            SetTankData(this.tankDataIdx);
            this.hp = this.GetMaxHP();

            this.curUpgradLevel_DMG = startUpgradLevel_DMG;
            this.curUpgradLevel_HP = startUpgradLevel_HP;
            this.curUpgradLevel_RELOAD = startUpgradLevel_RELOAD;
            this.curUpgradLevel_HPREGEN = startUpgradLevel_HPREGEN;
            this.curEXP = 0;

            this.lastDeadTime = 0f;
            // Starting the reload and fire timers at now makes a fresh tank wait out both delays
            // before its first round and shot.
            this.lastReloadTime = currentRoom.Now;
            this.lastFireTime = currentRoom.Now;
            this.lastSpawnTime = System.DateTime.Now;

            isFire = false;
            isDead = false;

            // Dash energy starts at the level cap: DASH_TOTAL 100 and DASH_TOTAL_DOWN 1 at level
            // 11 give 90.
            booster = currentRoom.DASH_TOTAL - ((curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN);
        }        
        

        /// <summary>
        /// Moves the tank to a random point with each coordinate at 90 minus 180 times a draw and
        /// gives it a random heading. It then resets the tank to level 1 with no kills or upgrades
        /// and re-enables the body that OnDead disabled.
        /// </summary>
        public void ReSpawn()
        {
            this.tankbody.SetTransform(new Vector2(
                90f - TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 180f, 
            90f - TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 180f), 0f);
            
            this.curAngle = this.curTurretTargetAngle = this.curTurretAngle = this.curTargetAngle = MathHelper.WrapAngle(TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * MathHelper.TwoPi);
            InitData(1, 0, 0, 0, 0, 0);
            tankbody.Enabled = true;
            tankbody.LinearVelocity = Vector2.Zero;
        }


        /// <summary>
        /// Used by AIFire: false while spawn protection lasts, otherwise true once fireDelayTime
        /// plus the level's upgrade_delay has passed since the last shot. Example: a last shot at
        /// 10.0, delay 0.5 and upgrade_delay 0.2 allow firing from 10.7.
        /// </summary>
        internal bool canFire()
        {
            if (invincibilityTime > 0)
            {
                return false;
            }

            TGDataCommon.LevelData2 levelData = currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1];

            return lastFireTime + fireDelayTime + levelData.upgrade_delay <= currentRoom.Now;                // value change

        }


        /// <summary>
        /// Advances a living bot's boost timers by gameTime seconds and ticks its tree. While boost
        /// time remains, the dash button is pressed; when it runs out, a cooldown of 1 + 6·draw +
        /// 3·draw seconds starts.
        /// </summary>
        public void BotUpdate(double gameTime, GameRoom room)
        {
            if (isBot == true)
            {
                if (isDead == false)
                {
                    if (this.tree != null)
                    {
                        // 부스터 로직, 연속 사용하지 않도록
                        if (AIBoostTime > 0)
                        {
                            isDashBtn = true;
                            AIBoostTime -= gameTime;

                            if (AIBoostTime <= 0)
                            {
                                AIBoostTime = 0;
                                AIBoostCoolTime = TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 6 + TGServer.Library.Utils.GeneralFunctions.GetRandomFloat() * 3 + 1;
                            }
                           
                        }

                        // Counts down only while non-negative; the first tick that takes it below
                        // zero leaves it negative, which lets boosts start again.
                        if (AIBoostCoolTime >= 0)
                        {
                            AIBoostCoolTime -= (float)gameTime;
                        }

                        this.tree.Tick(
                            new FluentBehaviourTree.TimeData((float)gameTime)
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Hands the shot to FireCommand.ProcFire with this tank's uid only when canFire allows.
        /// </summary>
        private void AIFire(GameRoom room)
        {
            if (canFire())
            {
                FireCommand.ProcFire(uid, room._server, room, true);
            }
        }


        /// <summary>
        /// One server tick for a live tank, with dt in seconds. The order matters: hits are reset,
        /// leaving the map kills the tank, angles are applied, then reload, firing, pickups, item
        /// effects, dash and regeneration run before the movement force, and the one-tick inputs
        /// are cleared.
        /// </summary>
        public override void Update(float gameTime, GameRoom room)
        {
            if (isDead)
            {
                return;
            }


            HitSetReset();
            float dt = gameTime;
            float lenDFromCenter = this.tankbody.Position.Length();

            // A distance from the origin beyond the map radius kills the tank at once.
            if (lenDFromCenter > room._server._mapRadius)
            {
                OnDead("OUT OF RANGE");
                return;
            }

            mineRangeTime = 0f;

            if (invincibilityTime > 0)
            {
                invincibilityTime -= dt;
                isInvincibility = true;

            }
            else
            {
                isInvincibility = false;
            }

            curTargetAngle = MathHelper.WrapAngle(curTargetAngle);

            if (isBot == true)
            {
                // While an AI boost is running, turning slows in proportion to the boost time
                // left. A 5 s boost gives turnRateScale 0.5, so the bot steers at half rate. At 0 s it
                // steers at full rate.
                var turnRateScale = 1 - (AIBoostTime / 10);
                curAngle = AngleLerp(curAngle, curTargetAngle, dt * AIFingerSpeed * (float)turnRateScale);
                curTurretAngle = curAngle;
            }
            else
            {
                // Players turn instantly to the commanded heading; in both cases the turret
                // follows the hull.
                curAngle = curTargetAngle;
                curTurretAngle = curTargetAngle;
            }


            curAngle = MathHelper.WrapAngle(curAngle);
            curTurretAngle = MathHelper.WrapAngle(curTurretAngle);

            Vector2 bodyposition = tankbody.Position;

            Vector2 dirVector = Vector2.UnitX;

            var bodyDir = Matrix.CreateRotationZ(curAngle);
            dirVector = Vector2.Transform(dirVector, bodyDir);



            // The body's rotation is overwritten with curAngle each tick, so code sets the
            // heading, not collisions.
            this.tankbody.SetTransformIgnoreContacts(ref bodyposition, curAngle);


            // Adds one round each time reloadTime passes while the clip is below ammoclip.
            if (curAmmoClip < curTankData.ammoclip)
            {
                if (lastReloadTime + reloadTime <= currentRoom.Now)
                {
                    curAmmoClip++;
                    lastReloadTime = currentRoom.Now;
                }
            }



            #region Projectile

            // Same timing test as canFire, plus the isFire input.
            if (lastFireTime + fireDelayTime + currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_delay <= currentRoom.Now && isFire)
            {

                // Muzzle: the data fire point is pushed 0.5 forward, scaled by level, rotated to
                // the heading, then moved by a tenth of the velocity so the shot starts ahead of a
                // moving tank.
                var firepointVector = new Vector2(curTankData.firepointZ + 0.5f, curTankData.firepointX);
                firepointVector = new Vector2(firepointVector.X*lastScale,firepointVector.Y*lastScale);
                firepointVector = Vector2.Transform(firepointVector, bodyDir) + this.tankbody._linearVelocity * 1f / 10f;    // 방향을 반영하고 속도를 반영

                if(isHeadContact == true)
                {
                    // Head contact: the shot is a splash event with radius splashSize * 0.1 and
                    // base plus upgrade damage, queued on the room together with a bullet at the
                    // muzzle.
                    ProjectileEvent pEvent = new ProjectileEvent();
                    pEvent.owner = this;
                    pEvent.createTime = currentRoom.Now;
                    pEvent.delay = 0;

                    pEvent.uid = this.uid;

                    pEvent.radius = curTankData.splashSize * 0.1f;
                    pEvent.damage = damage + GetUpgradeDMG();
                    pEvent.isMine = false;

                    pEvent.pos = tankbody.Position + firepointVector;
                    pEvent.type = (int)ProjectileEventType.TYPE_SPLASH;

                    currentRoom.fireList.Add(pEvent);
                    currentRoom.AddBullet(new Bullet(this, currentRoom, tankbody.Position + firepointVector));
                }
                else
                {
                    // Bullet size grows with level: hitRadiusScale is 1 at level 1 and 3 at level
                    // 50. The tier sets the integer argument from 1 (levels 1–9) to 5 (level 40
                    // and up), and the size's Y grows by 0.4 per tier.
                    float hitRadiusScale = (curLEVEL - 1) / 49f * 2 + 1;

                    if(curLEVEL < 10)
                    {
                        currentRoom.AddBullet(new Bullet(this, currentRoom, 1, new Vector2(0.4f) * hitRadiusScale));
                    }
                    else if(curLEVEL > 9 && curLEVEL < 20)
                    {
                        currentRoom.AddBullet(new Bullet(this, currentRoom, 2, new Vector2(0.4f, 0.8f) * hitRadiusScale));
                    }
                    else if (curLEVEL > 19 && curLEVEL < 30)
                    {
                        currentRoom.AddBullet(new Bullet(this, currentRoom, 3, new Vector2(0.4f, 1.2f) * hitRadiusScale));
                    }
                    else if (curLEVEL > 29 && curLEVEL < 40)
                    {
                        currentRoom.AddBullet(new Bullet(this, currentRoom, 4, new Vector2(0.4f, 1.6f) * hitRadiusScale));
                    }
                    else
                    {
                        currentRoom.AddBullet(new Bullet(this, currentRoom, 5, new Vector2(0.4f, 2.0f) * hitRadiusScale));
                    }
                    
                }




                // The clip count is decremented and floored at zero.
                curAmmoClip--;
                if(curAmmoClip <= 0)
                {
                    curAmmoClip = 0;
                }

                // The first shot from a full clip restarts the reload timer, so refilling counts
                // from this shot rather than from an older time.
                if (curAmmoClip == (curTankData.ammoclip - 1))
                {
                    lastReloadTime = currentRoom.Now;
                }

                lastFireTime = currentRoom.Now;
            }
            #endregion


            // The fire input is consumed even when the delay has not passed yet.
            isFire = false;


            if (isDead == false)
            {
                #region item pickUp calc

                int exp = 0;
                int getrepair = 0;
                bool changeTank = false;
                bool changeRandomItem = false;
                // Pickup radius is half the scaled tank width.
                room._itemManager.CheckItemCollision(ref bodyposition, curTankData.sizeWidth*0.5f*lastScale, out exp, out getrepair, out changeTank, out changeRandomItem);


                if (exp > 0)                                                    // add EXP
                {
                    GetEXP(exp);
                    itemEffect[0] = true;
                }


                // A repair value of 100 or more counts as a full repair.
                if (getrepair >= 100)                                           // full repair
                {
                    GetFullRepair();
                    itemEffect[2] = true;
                }

                // Transform swaps to the room's chosen tank row; SetTankData resets base stats and
                // may make the tank a boss.
                if (changeTank)                                                 // transform
                {
                    itemEffect[3] = true;
                    int changeTankIdx = currentRoom.GetChangeTankData(this.tankDataIdx);
                    SetTankData(changeTankIdx);
                }

                // A random item replaces any held one and restarts its timer; only players are
                // told its index.
                if (changeRandomItem)                                            // randomItem
                {
                    itemEffect[6] = true;
                    lastItemIdx = room._itemManager.GetRandomItem(isBoss);
                    lastItemTime = currentRoom.Now;

                    if (isBot == false)
                    {
                        NetOutgoingMessage message = room._server.NetServer.CreateMessage();
                        message.Write((byte)NetMessageType.SC_PickupItem);
                        // The index is sent in 8 bits on channel 20, reliable and ordered.
                        message.Write(lastItemIdx, 8);

                        room._server.NetServer.SendMessage(message, this.peerConnection,
         NetDeliveryMethod.ReliableOrdered, 20);
                    }
                }


                #endregion

                #region check stat for item

                int dashrecover = currentRoom.DASH_RECOVER;

                // Base stats (reload with its upgrade) are reset every tick before the active item
                // applies, so timed boosts fall off as soon as they expire.
                speed = curTankData.moveSpeed;
                damage = curTankData.damage;

                reloadTime = upgradedReloadTime;


                // itemeffectIdx reports the item active during this tick to NetWrite.
                itemeffectIdx = -1;
                if (lastItemIdx > -1)
                {
                    TGDataCommon.ItemData curItemData = room._server.GameDataContainer.itemData[lastItemIdx];
                    itemeffectIdx = lastItemIdx;
                    switch (curItemData.type)
                    {
                        // Example: at level 5 with 30 EXP and a next need of 100, the item gives
                        // 70, which levels up once and leaves 0.
                        case "exp":
                            if (curLEVEL != currentRoom._server.GameDataContainer.levelNewData.Length)
                            {
                                // The exp item grants the EXP still needed for the next level.
                                // It is skipped at the last level.
                                int getExp = currentRoom._server.GameDataContainer.levelNewData[curLEVEL].needEXP - curEXP;
                                GetEXP(getExp);
                            }
                            lastItemIdx = -1;
                            break;
                        // Instant items (exp, repair) apply once and clear the slot; timed items
                        // re-apply every tick until their time runs out.
                        case "repair":
                            float repairValue = curItemData.value;
                            GetRepair(repairValue);
                            lastItemIdx = -1;
                            break;
                        case "damage":
                            // A timed item is active while lastItemTime plus its time is not past.
                            // Damage and speed add the item value to the base, reload replaces the
                            // interval, and booster replaces the dash recharge rate.
                            if (curItemData.time + lastItemTime >= currentRoom.Now)
                            {
                                damage = curTankData.damage + curItemData.value;
                            }
                            else
                            {
                                lastItemIdx = -1;
                            }
                            break;
                        case "speed":
                            if (curItemData.time + lastItemTime >= currentRoom.Now)
                            {
                                speed = curTankData.moveSpeed + curItemData.value;
                            }
                            else
                            {
                                lastItemIdx = -1;
                            }
                            break;
                        // range only expires; it changes no stat here.
                        case "range":
                            if (curItemData.time + lastItemTime >= currentRoom.Now)
                            {
                            }
                            else
                            {
                                lastItemIdx = -1;
                            }
                            break;
                        case "reload":
                            if (curItemData.time + lastItemTime >= currentRoom.Now)
                            {
                                reloadTime = curItemData.value;
                            }
                            else
                            {
                                lastItemIdx = -1;
                            }
                            break;
                        case "booster":
                            if (curItemData.time + lastItemTime >= currentRoom.Now)
                            {
                                dashrecover = (int)curItemData.value;
                            }
                            else
                            {
                                lastItemIdx = -1;
                            }
                            break;

                        default:
                            lastItemIdx = -1;
                            break;
                    }
                }


                #endregion

                #region dashLogics


                // A dash lasts at least 0.2 s from its last activation; once that passes, isDash
                // is cleared and must be triggered again.
                if (lastDashTime <= currentRoom.Now)
                {
                    isDash = false;
                }



                // Holding the button re-arms the dash on each tick after the 0.2 s window.
                if (isDashBtn)                  // dash Activation
                {
                    if (isDash == false)
                    {
                        if (booster >= 0)
                        {
                            lastDashTime = currentRoom.Now + 0.2f;

                            isDash = true;
                        }
                    }
                }


                // Energy recharges at dashrecover per second only when the tank is neither dashing
                // nor pressing, up to the level cap.
                if (!isDash)                    // dash charging
                {
                    if (!isDashBtn)
                    {
                        if (booster < currentRoom.DASH_TOTAL - ((curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN))
                        {
                            booster += dt * dashrecover;
                            booster = MathHelper.Min(booster, currentRoom.DASH_TOTAL - ((curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN));
                        }
                    }
                }
                else                            // dash discharging
                {
                    // Dashing drains DASH_TIME per second; at zero the dash ends even inside the
                    // 0.2 s window.
                    booster -= dt * currentRoom.DASH_TIME;
                    booster = MathHelper.Max(booster, 0);

                    if (booster <= 0)
                    {
                        isDash = false;
                    }
                    else
                    {
                        isDash = true;
                    }

                }

                isDashBtn = false;          // off

                #endregion

                #region hpRegen Logics

                // Every 0.1 s while not recently hit: max HP 200 and HPRegen 1 add 2 HP per step,
                // 20 per second.
                if (hitTime == 0 && lastHpRegenTime + 0.1f < currentRoom.Now)
                {
                    lastHpRegenTime = currentRoom.Now;
                    AddHP(GetMaxHP() * HPRegen * 0.01f);
                }

                #endregion
            }

            // Dash speed adds DASH_SPEED minus 0.1·DASH_SPEED_DOWN per level. The force is heading
            // × speed × dt × 5.808: speed 10 at dt 0.05 gives 2.904, and bosses get ten times
            // that.
            float calcspeed = isDash ? speed + currentRoom.DASH_SPEED - (curLEVEL * (currentRoom.DASH_SPEED_DOWN*0.1f)) : speed;
            Vector2 velocity = (dirVector * calcspeed) * dt * 1.452f * 4;

            if (isBoss)
            {
                velocity *= 10;
            }

            hitTime -= dt;
            if (hitTime < 0)
            {
                hitTime = 0;
            }

            #region collision check

            if (isDash)
            {
                 
                // The dash impulse is added only while speed × dt is under 0.3, which caps how far
                // a dash pushes the body's speed.
                if (tankbody.LinearVelocity.Length() * dt < 0.3f)
                {
                    tankbody.ApplyLinearImpulse(velocity * dt);
                }
            }

            #endregion collision check

            if (lastMoveCommandTime + 0.4f > currentRoom.Now ||isDash)      // 일정 시간 조작이 없으면 관성에 맡김, add Dash Event
            {
                tankbody.ApplyForce(velocity);
            }

            // Head contact counts only for the tick in which it was set.
            isHeadContact = false;
        }

        /// <summary>
        /// Writes the per-tick snapshot, so the reader must use the same order and bit widths.
        /// Angles go as wrapped degrees over 180, in -1..1; position as full floats; HP, EXP and
        /// dash ratios as 8-bit unit values; item flags in the order 0, 2, 6, 3. The one-shot flags
        /// are cleared afterwards, so each pickup is reported once.
        /// </summary>
        public override void NetWrite(ref NetOutgoingMessage outmsg)
        {
            outmsg.Write(uid, TGServerCommon.MathUtils.MAX_UID_BIT);                // ClientID
            outmsg.Write(this.tankDataIdx, 8);
            outmsg.Write(this.skinIdx, 8);
            outmsg.WriteSignedSingle(MathHelper.ToDegrees(MathHelper.WrapAngle(curAngle)) / 180f, TGServerCommon.MathUtils.ANGLE_BIT);
            outmsg.WriteSignedSingle(
                MathHelper.ToDegrees(MathHelper.WrapAngle(curTurretAngle)) / 180f,
                TGServerCommon.MathUtils.ANGLE_BIT);
            outmsg.WriteSignedSingle(MathHelper.ToDegrees(MathHelper.WrapAngle(curTargetAngle)) / 180f, TGServerCommon.MathUtils.ANGLE_BIT);
            outmsg.Write(tankbody.Position.X);
            outmsg.Write(tankbody.Position.Y);
            outmsg.WriteUnitSingle(GetHpMaxRatio(), 8);
            outmsg.WriteUnitSingle(GetExpNextRatio(), 8);
            outmsg.Write(isDead);

            outmsg.Write(itemEffect[0]);
            outmsg.Write(itemEffect[2]);
            outmsg.Write(itemEffect[6]);
            outmsg.Write(itemEffect[3]);

            outmsg.Write(itemeffectIdx, 8);

            outmsg.Write(isInvincibility);
            outmsg.Write(isDash);
            // Dash ratio is energy over the level cap, clamped to 0..1.
            outmsg.WriteUnitSingle(MathHelper.Clamp(booster / (currentRoom.DASH_TOTAL - ((curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN)), 0, 1f), 8);

            outmsg.Write(curLEVEL, 8);
            outmsg.Write((UInt32)flagidx, 8);

            outmsg.WriteUnitSingle(curAccel, 8);

            itemEffect[0] = false;
            itemEffect[2] = false;
            itemEffect[6] = false;
            itemEffect[3] = false;
        }

        /// <summary>
        /// Writes the same fields as NetWrite up to the level, without itemeffectIdx and curAccel.
        /// Flag indexes above 118 are sent as 0, and the item flags are left set.
        /// </summary>
        public override void NetWrite_old(ref NetOutgoingMessage outmsg)
        {
            outmsg.Write(uid, TGServerCommon.MathUtils.MAX_UID_BIT);                // ClientID
            outmsg.Write(this.tankDataIdx, 8);
            outmsg.Write(this.skinIdx, 8);
            outmsg.WriteSignedSingle(MathHelper.ToDegrees(MathHelper.WrapAngle(curAngle)) / 180f, TGServerCommon.MathUtils.ANGLE_BIT);
            outmsg.WriteSignedSingle(
                MathHelper.ToDegrees(MathHelper.WrapAngle(curTurretAngle)) / 180f,
                TGServerCommon.MathUtils.ANGLE_BIT);
            outmsg.WriteSignedSingle(MathHelper.ToDegrees(MathHelper.WrapAngle(curTargetAngle)) / 180f, TGServerCommon.MathUtils.ANGLE_BIT);
            outmsg.Write(tankbody.Position.X);
            outmsg.Write(tankbody.Position.Y);
            outmsg.WriteUnitSingle(GetHpMaxRatio(), 8);
            outmsg.WriteUnitSingle(GetExpNextRatio(), 8);
            outmsg.Write(isDead);

            outmsg.Write(itemEffect[0]);
            outmsg.Write(itemEffect[2]);
            outmsg.Write(itemEffect[6]);
            outmsg.Write(itemEffect[3]);
            outmsg.Write(isInvincibility);
            outmsg.Write(isDash);
            outmsg.WriteUnitSingle(MathHelper.Clamp(booster / (currentRoom.DASH_TOTAL - ((curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN)), 0, 1f), 8);

            outmsg.Write(curLEVEL, 8);
            if (flagidx > 118)
            {
                outmsg.Write(0, 8);
            }
            else
            {
                outmsg.Write(flagidx, 8);
            }


        }

        /// <summary>
        /// Shifts degrees by one turn at most: 270 becomes -90, and inputs within ±540 land in
        /// -180..180.
        /// </summary>
        public static float ClampAngle(float angle)
        {
            if (angle > 180f)
                angle -= 360f;
            else if (angle < -180f)
                angle += 360f;
            return angle;
        }

        /// <summary>
        /// Moves radians nowrap toward wraps by fraction lerp along the shorter way round. Example:
        /// from 3.0 toward -3.0, the wrapped target 3.28 is 0.28 away against 6.0 the other way, so
        /// lerp 0.5 gives 3.14, which is then wrapped.
        /// </summary>
        float AngleLerp(float nowrap, float wraps, float lerp)
        {
            float retvalue;
            float curv;

            if (wraps < nowrap)
            {
                curv = wraps + MathHelper.TwoPi;
                retvalue = (curv - nowrap) > (nowrap - wraps) ? MathHelper.Lerp(nowrap, wraps, lerp) : MathHelper.Lerp(nowrap, curv, lerp);
            }
            else if (wraps > nowrap)
            {
                curv = wraps - MathHelper.TwoPi;
                retvalue = (wraps - nowrap) > (nowrap - curv) ? MathHelper.Lerp(nowrap, curv, lerp) : MathHelper.Lerp(nowrap, wraps, lerp);
            }
            else
            {
                // Equal angles return the input as it is, without wrapping.
                return nowrap;
            }
            return MathHelper.WrapAngle(retvalue);
        }

        /// <summary>
        /// Disables the body and marks the tank dead, so Update returns at once. Players get
        /// SC_ReceiveDead with kills, level and killer name and keep lastDeadTime; bots are handed
        /// back to the room under their name.
        /// </summary>
        public  void OnDead(string killerName, Tank killerTank = null)
        {
            this.tankbody.Enabled = false;
            isDead = true;

            if (isBot == false)
            {
                lastDeadTime = currentRoom.Now;

                NetOutgoingMessage message = currentRoom._server.NetServer.CreateMessage();
                message.Write((byte)NetMessageType.SC_ReceiveDead);
                message.Write(killCount);
                message.Write(curLEVEL);
                message.Write(killerName);

                currentRoom._server.NetServer.SendMessage(message, this.peerConnection,
   NetDeliveryMethod.ReliableOrdered, 20);
            }
            else
            {
                lastDeadTime = 0;
                currentRoom.UnuseBot(currentRoom.PlayerNameArray[uid]);
            }
        }

        /// <summary>
        /// Adds kills; players are sent the new total, the increment and the boss flag on channel
        /// 26.
        /// </summary>
        public void AddKill(uint addKillCount, bool isBosskill = false)
        {
            killCount += addKillCount;
            
            if (this.isBot == false)
            {
                NetOutgoingMessage message = currentRoom._server.NetServer.CreateMessage();
                message.Write((byte)NetMessageType.SC_UpgradeKill);
                message.Write(killCount);
                message.Write(addKillCount);
                message.Write(isBosskill);

                currentRoom._server.NetServer.SendMessage(message, this.peerConnection,
 NetDeliveryMethod.ReliableOrdered, 26);


            }
        }

        /// <summary>
        /// Never raises hp above GetMaxHP; negative amounts are not floored here.
        /// </summary>
        public void AddHP(float addHP)
        {
            this.hp = MathHelper.Min((this.hp + addHP), GetMaxHP());
        }

        /// <summary>
        /// Heals by the change in GetMaxHP across the counter increment, and returns true in every
        /// case.
        /// </summary>
        public bool DoUpgradeHP()
        {

            float originMaxHP =GetMaxHP();

            curUpgradLevel_HP += 1;

            float newMaxHP = GetMaxHP();

            float addHP = (newMaxHP - originMaxHP);

            AddHP(addHP);


            return true;
        }
        public bool DoUpgradeDMG()
        {

            curUpgradLevel_DMG += 1;
            return true;
        }
        /// <summary>
        /// Reload becomes base × (100 - upgrade_reload)/100 from the current level row, not
        /// stacked: reloadSpeed 2 with upgrade_reload 20 gives 1.6. Storing it in
        /// upgradedReloadTime keeps it through Update's per-tick reset.
        /// </summary>
        public bool DoUpgradeRELOAD()
        {

            curUpgradLevel_RELOAD += 1;
            reloadTime = upgradedReloadTime = (100 - currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_reload) / 100f * curTankData.reloadSpeed;
            return true;
        }
        /// <summary>
        /// Regeneration becomes base × (1 + upgrade_hpregen/100): base 1 with 50 gives 1.5.
        /// </summary>
        public bool DoUpgradeHPREGEN()
        {
            curUpgradLevel_HPREGEN += 1;
            HPRegen = (currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_hpregen / 100f) * (float)curTankData.hpRegenSpeed + (float)curTankData.hpRegenSpeed;
            return true;
        }

        /// <summary>
        /// Extra damage from the current level row; splash shots add it to their damage.
        /// </summary>
        public int GetUpgradeDMG()
        {
            return currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_dmg;
        }

        /// <summary>
        /// After any level-up, the body is reshaped to the new scale, HP is refilled to the new
        /// maximum and the room is told.
        /// </summary>
        public void GetEXP(int addExp)
        {
            curEXP += addExp;

            int levelUpCount = CheckLevelUP();
            if (levelUpCount > 0)
            {
                UpgradeBody(curLEVEL, this.tankbody.Position);        // body change

                AddHP(GetMaxHP());

                currentRoom.OnUpgadeInfo(this);
            }
        }

        public void HitSetReset()
        {
            HitSet.Clear();
        }
        /// <summary>
        /// Records the attacker in this tick's HitSet and for bot reactions (lastHitTime opens the
        /// 0.1 s hit window), then subtracts damage with hp floored at 0. Death is left to the
        /// caller; it always returns true.
        /// </summary>
        public bool HitFromPlayer(Tank attacker, float damage)
        {
            HitSet.Add(attacker.uid);
            AILastHitPlayer = attacker;
            lastHitTime = currentRoom.Now;
            
            hp -= damage;
            hp = hp < 0 ? 0 : hp;

            return true;
        }

        /// <summary>
        /// Mine damage with the same floor at 0, but no attacker is recorded.
        /// </summary>
        public void HitFromMine(float damage)
        {
            hp -= damage;
            hp = hp < 0 ? 0 : hp;
        }

        /// <summary>
        /// Levels above 1, less the DMG, HP and RELOAD upgrades taken.
        /// </summary>
        public int GetUpgradePoint()
        {
            return curLEVEL - 1 - (curUpgradLevel_DMG + curUpgradLevel_HP + curUpgradLevel_RELOAD);
        }

        public float GetHpMaxRatio()
        {
            return MathHelper.Clamp(hp / GetMaxHP(), 0f, 1f);
        }

        /// <summary>
        /// Base tank hp plus the current level's upgrade_hp; it depends on curLEVEL, not on the
        /// upgrade counters.
        /// </summary>
        public float GetMaxHP()
        {
            TGDataCommon.LevelData2 levelData = currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1];

            return curTankData.hp + levelData.upgrade_hp;
        }

        public void GetFullRepair()
        {
            AddHP(GetMaxHP());
        }

        public void GetRepair(float percentage)
        {
            var hpam = GetMaxHP() * (percentage / 100f);
            AddHP(MathHelper.Max(hpam, hp));
        }

        /// <summary>
        /// Fraction of the next level's EXP need already held, clamped to 0..1. At the last two
        /// levels of the table it divides by the second-to-last row instead: with 65 rows, levels
        /// 64 and 65 use row 63.
        /// </summary>
        public float GetExpNextRatio()
        {
            var length = currentRoom._server.GameDataContainer.levelNewData.Length - 1;
            var fraction = curLEVEL < length ? (float)curEXP / currentRoom._server.GameDataContainer.levelNewData[curLEVEL].needEXP : (float)curEXP / currentRoom._server.GameDataContainer.levelNewData[length - 1].needEXP;
            return MathHelper.Clamp(fraction, 0, 1f);
        }

        /// <summary>
        /// Spends EXP on as many levels as it covers, recursing while EXP remains, and returns how
        /// many levels were gained. Row curLEVEL holds the need for the next level; after the
        /// increment, the new level's row (curLEVEL - 1) supplies the upgrade_mask bits. Example:
        /// level 1 with 150 EXP and a need of 100 becomes level 2 with 50, then checks row 2. At
        /// the table's length it stops.
        /// </summary>
        public int CheckLevelUP()
        {
            int levelUpCount = 0;

            int maxLevel = currentRoom._server.GameDataContainer.levelNewData.Length;

            if (curLEVEL < maxLevel)
            {
                
                int changedExp = curEXP - currentRoom._server.GameDataContainer.levelNewData[curLEVEL].needEXP;

                if (changedExp >= 0)
                {
                    curEXP = changedExp;
                    curLEVEL++;
                    levelUpCount++;

                    TGDataCommon.LevelData2 levelData = currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1];

                    int upgradeMask = levelData.upgrade_mask;
                    //upgrade_mask : 1 : hp / 2 : dmg / 4 : rel / 8 : hpregen


                    if ((upgradeMask & ((int)LevelupState.LevelUP_HP)) != 0)          // HP Start
                    {
                        DoUpgradeHP();
                    }
                    if ((upgradeMask & ((int)LevelupState.LevelUP_DMG)) != 0)
                    {
                        DoUpgradeDMG();
                    }
                    if ((upgradeMask & ((int)LevelupState.LevelUP_RELOAD)) != 0)
                    {
                        DoUpgradeRELOAD();
                    }
                    if ((upgradeMask & ((int)LevelupState.LevelUP_HPREGEN)) != 0)
                    {
                        DoUpgradeHPREGEN();
                    }
                    if (curEXP > 0)
                    {
                        levelUpCount += CheckLevelUP();
                    }
                }
            }

            return levelUpCount;
        }
        #endregion func


        #endregion
    }
}
