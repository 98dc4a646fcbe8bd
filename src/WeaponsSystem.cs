/*
 * Keeps one ship's weapon loadout: a remaining count per special weapon, optional caps, lifetime
 * fire counts and the selected weapon. FireWeapond spends one unit of the selected weapon through
 * Firing and builds the matching projectile from that type's MEM, falling back to a basic
 * cannonball when the count is empty. Add and ClearLoad refill and empty counts, while Next and
 * Previous step the selection past empty types. ReloadTime and FavoriteWeapon read the same state
 * to report the delay and the most-used weapon.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class WeaponsSystem
    {
        /// <summary>
        /// Remaining ammo per special weapon; MonkeyBomb uses NSkimmingBall. Basic has no counter
        /// and never runs out.
        /// </summary>
        private int NHomingRocket;
        private int NKillerPenguin;
        private int NFloatingMine;
        private int NAirStrike;
        private int NBigBomb;
        private int NTorpedo;
        private int NBottleOfRum;
        private int NSkimmingBall;
        private int NRapidFire;


        /// <summary>
        /// Caps used by Add; -1 means no cap, and as initialised every cap is -1.
        /// </summary>
        private int HomingRocketMax = -1;
        private int KillerPenguinMax = -1;
        private int FloatingMineMax = -1;
        private int AirStrikeMax = -1;
        private int BigBombMax = -1;
        private int TorpedoMax = -1;
        private int BottleOfRumMax = -1;
        private int SkimmingBallMax = -1;
        private int RapidFireMax = -1;

        /// <summary>
        /// Successful shots per weapon, counted in FireWeapond and read by FavoriteWeapon;
        /// ClearLoad leaves them intact.
        /// </summary>
        private int FiredHomingRocket;
        private int FiredKillerPenguin;
        private int FiredFloatingMine;
        private int FiredAirStrike;
        private int FiredBigBomb;
        private int FiredTorpedo;
        private int FiredBottleOfRum;
        private int FiredSkimmingBall;
        private int FiredRapidFire;
        private int FiredBasic;

        /// <summary>
        /// Selected weapon; it can point at a type with no ammo, in which case FireWeapond fires a
        /// basic ball.
        /// </summary>
        public WeaponType CurrentWeapond;

        public WeaponsSystem()
        {

        }

        /// <summary>
        /// Base delay is 750, or 160 while RapidFire is selected and still has ammo; an AI level
        /// then adds 1200, 750 or 60. E.g. a hard AI with RapidFire ammo waits 160+60=220, an easy
        /// AI on Basic waits 1950, and a human (null) on Basic waits 750.
        /// </summary>
        public float ReloadTime(AIType? AILevel = null)
        {
            float ReloadTime = 750f;

            if (CurrentWeapond == WeaponType.RapidFire && NRapidFire > 0)
            {
                ReloadTime = 160f;
            }

            if (AILevel != null)
            {
                switch (AILevel.Value)
                {
                    case AIType.easy:
                        ReloadTime += 1200f;
                        break;
                    case AIType.medium:
                        ReloadTime += 750f;
                        break;
                    case AIType.hard:
                        ReloadTime += 60f;
                        break;
                    default:
                        break;
                }
            }

            return ReloadTime;
        }

        /// <summary>
        /// Spends one unit through the reference when any is left; on false the count is unchanged,
        /// so firing never takes it below zero.
        /// </summary>
        private bool Firing(ref int weapond)
        {
            if (weapond > 0)
            {
                weapond--;
                return true;
            }
            else
                return false;
        }

        public int WeapondAmmo()
        {
            return WeapondAmmo(CurrentWeapond);
        }

        /// <summary>
        /// Basic returns -1 rather than 0 so Next and Previous never treat it as empty; unlisted
        /// types return 0 and are always skipped by them.
        /// </summary>
        public int WeapondAmmo(WeaponType thisWeapon)
        {
            switch (thisWeapon)
            {
                case WeaponType.Basic:
                    return -1;
                case WeaponType.BigBomb:
                    return NBigBomb;
                case WeaponType.BottleOfRum:
                    return NBottleOfRum;
                case WeaponType.Torpedo:
                    return NTorpedo;
                case WeaponType.FloatingMine:
                    return NFloatingMine;
                case WeaponType.HomingRocket:
                    return NHomingRocket;
                case WeaponType.KillerPenguin:
                    return NKillerPenguin;
                case WeaponType.AirStrike:
                    return NAirStrike;
                case WeaponType.RapidFire:
                    return NRapidFire;
                case WeaponType.MonkeyBomb:
                    return NSkimmingBall;
                default:
                    //Should not be any default but Basic and given Special.
                    return 0;
            }
        }

        /// <summary>
        /// Totals only BigBomb, Torpedo, HomingRocket, RapidFire and the MonkeyBomb count; mines,
        /// rum, penguins and air strikes are not included.
        /// </summary>
        public int SpecialAmmo()
        {
            return NBigBomb + NTorpedo + NHomingRocket + NRapidFire + NSkimmingBall;
        }

        /// <summary>
        /// Linear scan with strict greater-than, so ties keep the earlier weapon and Basic wins any
        /// tie with it. E.g. Basic 3, Torpedo 3, RapidFire 5 gives RapidFire; with RapidFire at 3
        /// it gives Basic.
        /// </summary>
        public WeaponType FavoriteWeapon()
        {
            int max = FiredBasic;
            WeaponType MaxWeapon = WeaponType.Basic;
            if (FiredHomingRocket > max)
            {
                max = FiredHomingRocket;
                MaxWeapon = WeaponType.HomingRocket;
            }
            if (FiredFloatingMine > max)
            {
                max = FiredFloatingMine;
                MaxWeapon = WeaponType.FloatingMine;
            }
            if (FiredAirStrike > max)
            {
                max = FiredAirStrike;
                MaxWeapon = WeaponType.AirStrike;
            }
            if (FiredBigBomb > max)
            {
                max = FiredBigBomb;
                MaxWeapon = WeaponType.BigBomb;
            }
            if (FiredTorpedo > max)
            {
                max = FiredTorpedo;
                MaxWeapon = WeaponType.Torpedo;
            }
            if (FiredBottleOfRum > max)
            {
                max = FiredBottleOfRum;
                MaxWeapon = WeaponType.BottleOfRum;
            }
            if (FiredSkimmingBall > max)
            {
                max = FiredSkimmingBall;
                MaxWeapon = WeaponType.MonkeyBomb;
            }
            if (FiredRapidFire > max)
            {
                max = FiredRapidFire;
                MaxWeapon = WeaponType.RapidFire;
            }
            return MaxWeapon;
        }

        /// <summary>
        /// Creates a CannonBall equal to the weapon the player has currently chosen.
        /// </summary>
        /// <param name="startPosition">The cannonBall is created at this position</param>
        /// <param name="Direction">The direction of the cannonball</param>
        /// <param name="Power">The power of the cannonball</param>
        /// <param name="owner">The ship that fired it</param>
        /// <param name="R">The random used to create noise.</param>
        /// <returns>The cannonball fired.</returns>
        public CannonBall FireWeapond(Vector3 startPosition, Vector3 Direction, float Power, Ship owner, Random R)
        {
            // Most special cases try Firing on their own counter; on success they bump their Fired
            // counter and return a projectile freshly taken from that type's MEM and initialised.
            // On an empty counter goto case Basic fires a plain cannonball, counted as a Basic
            // shot.
            switch (CurrentWeapond)
            {
                case WeaponType.Basic:
                    FiredBasic++;
                    // Basic needs no ammo, so this path always yields a cannonball and ends every
                    // fallback.
                    CannonBall returnBasic = CannonBall.MEM.NEW();
                    returnBasic.Init(startPosition, Direction, Power, owner);
                    return returnBasic;
                case WeaponType.BigBomb:
                    if (Firing(ref NBigBomb))
                    {
                        FiredBigBomb++;
                        BigBomb ball = BigBomb.MEM.NEW();
                        ball.Init(startPosition, Direction, Power, owner, R);
                        return ball;
                    }
                    else goto case WeaponType.Basic;
                case WeaponType.BottleOfRum:
                    if (Firing(ref NBottleOfRum))
                    {
                        FiredBottleOfRum++;
                        BottleOfRum ball = BottleOfRum.MEM.NEW();
                        ball.Init(startPosition, Direction, Power, owner, R);
                        return ball;
                    }
                    else
                        goto case WeaponType.Basic;
                case WeaponType.Torpedo:
                    if (Firing(ref NTorpedo))
                    {
                        FiredTorpedo++;
                        Torpedo ball = Torpedo.MEM.NEW();
                        ball.Init(startPosition, Direction, Power, owner, R);
                        return ball;
                    }
                    else
                        goto case WeaponType.Basic;
                case WeaponType.FloatingMine:
                    if (Firing(ref NFloatingMine))
                    {
                        FiredFloatingMine++;
                        Mine ball = Mine.MEM.NEW();
                        ball.Init(startPosition, Direction, Power, owner, R);
                        return ball;
                    }
                    else
                        goto case WeaponType.Basic;
                case WeaponType.HomingRocket:
                    if (Firing(ref NHomingRocket))
                    {
                        FiredHomingRocket++;
                        HomingRocket ball = HomingRocket.MEM.NEW();
                        ball.Init(startPosition, Direction, Power, owner, R);
                        return ball;
                    }
                    else
                        goto case WeaponType.Basic;
                case WeaponType.KillerPenguin:
                    if (Firing(ref NKillerPenguin))
                    {
                        return null;
                    }
                    else
                        goto case WeaponType.Basic;
                case WeaponType.AirStrike:
                    if (Firing(ref NAirStrike))
                    {
                        FiredAirStrike++;
                        AirStrike ball = AirStrike.MEM.NEW();
                        // AirStrike is the only projectile here initialised with a status,
                        // starting in the launch state.
                        ball.Init(startPosition, Direction, Power, owner, R, AirStrikeStatus.launch);
                        return ball;
                    }
                    else
                        goto case WeaponType.Basic;               
                case WeaponType.RapidFire:
                    if (Firing(ref NRapidFire))
                    {
                        FiredRapidFire++;
                        RapidFire returnValue = RapidFire.MEM.NEW();
                        returnValue.Init(startPosition, Direction, Power, owner, R);
                        return returnValue;
                    }
                    else
                        goto case WeaponType.Basic;
                case WeaponType.MonkeyBomb:
                    // MonkeyBomb spends the NSkimmingBall counter and builds a BouncingBomb, with
                    // an extra argument 5 passed before owner.
                    if (Firing(ref NSkimmingBall))
                    {
                        FiredSkimmingBall++;
                        BouncingBomb ball = BouncingBomb.MEM.NEW();
                        ball.Init(startPosition, Direction, Power,5,owner,R);
                        return ball;                        
                    }
                    else
                        goto case WeaponType.Basic;
                // Types without a case of their own fire a basic cannonball.
                default:
                    goto case WeaponType.Basic;
            }
        }

        /// <summary>
        /// Steps forward in enum order, wrapping past RapidFire to Basic, until WeapondAmmo is
        /// nonzero; Basic reports -1, so after a wrap the loop stops at Basic at the latest.
        /// </summary>
        public void Next()
        {
            //Change the weapond to the next. 
            //And skip all hom has the amount zero.
            do
            {
                CurrentWeapond++;

                if (CurrentWeapond > WeaponType.RapidFire)
                {
                    CurrentWeapond = WeaponType.Basic;
                }

            } while (WeapondAmmo(CurrentWeapond) == 0);
        }

        /// <summary>
        /// Mirror of Next: steps backward, wraps from below zero to RapidFire and skips empty types
        /// the same way.
        /// </summary>
        public void Previous()
        {
            //Change the weapond to the previous. 
            //And skip all with the amount zero.
            do
            {
                CurrentWeapond--;

                if (CurrentWeapond < 0)
                {
                    CurrentWeapond = WeaponType.RapidFire;
                }

            } while (WeapondAmmo(CurrentWeapond) == 0);
        }

        /// <summary>
        /// Adds with no lower bound, then clamps to weapondMax only when that max is zero or more.
        /// E.g. 3 plus 2 with max 4 gives 4; with max -1 it gives 5.
        /// </summary>
        private void Adding(ref int weapond, int amount, int weapondMax)
        {
            weapond += amount;
            if (weapondMax >= 0 && weapond > weapondMax)
                weapond = weapondMax;
        }

        /// <summary>
        /// Basic and types without a case are ignored.
        /// </summary>
        public void Add(WeaponType Type, int amount)
        {
            switch (Type)
            {
                case WeaponType.BigBomb:
                    Adding(ref NBigBomb, amount, BigBombMax);
                    break;
                case WeaponType.BottleOfRum:
                    Adding(ref NBottleOfRum, amount, BottleOfRumMax);
                    break;
                case WeaponType.Torpedo:
                    Adding(ref NTorpedo, amount, TorpedoMax);
                    break;
                case WeaponType.FloatingMine:
                    Adding(ref NFloatingMine, amount, FloatingMineMax);
                    break;
                case WeaponType.HomingRocket:
                    Adding(ref NHomingRocket, amount, HomingRocketMax);
                    break;
                case WeaponType.KillerPenguin:
                    Adding(ref NKillerPenguin, amount, KillerPenguinMax);
                    break;
                case WeaponType.AirStrike:
                    Adding(ref NAirStrike, amount, AirStrikeMax);
                    break;
                case WeaponType.RapidFire:
                    Adding(ref NRapidFire, amount, RapidFireMax);
                    break;
                case WeaponType.MonkeyBomb:
                    Adding(ref NSkimmingBall, amount, SkimmingBallMax);
                    break;
            }
        }

        /// <summary>
        /// Zeroes every special count but not the Fired statistics or CurrentWeapond; a selection
        /// left on an emptied type then fires basic cannonballs until Next or Previous moves it.
        /// </summary>
        public void ClearLoad()
        {
            NBigBomb = 0;
            NBottleOfRum = 0;
            NTorpedo = 0;
            NFloatingMine = 0;
            NHomingRocket = 0;
            NKillerPenguin = 0;
            NAirStrike = 0;
            NRapidFire = 0;
            NSkimmingBall = 0;
        }
    }
}
