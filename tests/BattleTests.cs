/*
 * Drives each stone of the gauntlet through Host. Battle gives a fresh scene with a Blue caster at
 * the origin, Spawn places units along x, Cast starts one stone's coroutine, and Run advances time
 * in 0.1-second frames. Each test casts, runs just over a second so the effect lands, then reads
 * units, components, colours and positions back. A destroyed unit compares false.
 */
using System.Linq;
using Landfall.TABS;
using UnityEngine;
using Xunit;
using static Thanos.Tests.Host;
using Object = UnityEngine.Object;

namespace Thanos.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Only the x component of each rig's local scale is read.
        /// </summary>
        static float[] Scales(Unit unit) => unit.data.allRigs.AllRigs.Select(r => r.transform.localScale.x).ToArray();

        [Fact]
        public void GauntletCastsAfterTenSecondsOnlyWithATarget()
        {
            // With no enemy present, no Light appears even after twelve seconds.
            var alone = Battle();
            Run(12);
            Assert.Empty(alone.GetComponentsInChildren<Light>());

            var gauntlet = Battle();
            Spawn(Team.Red, 20);
            // Battle already ran 0.1 s, so this reaches 9.6 s with no cast, and the next second
            // reaches 10.6 s with one cast.
            Run(9.5f);
            Assert.Empty(gauntlet.GetComponentsInChildren<Light>());
            Run(1);
            Assert.Single(gauntlet.GetComponentsInChildren<Light>());
        }

        [Fact]
        public void TimeStunsEnemiesWithAGreenStunEighteenTimesAsLong()
        {
            var gauntlet = Battle();
            var enemy = Spawn(Team.Red, 6);
            Cast(gauntlet, "Time");
            Assert.Equal(new Color(0, 1, 0), gauntlet.GetComponent<Light>().color);
            Run(1.1f);

            var stun = enemy.GetComponentInChildren<StunEffect>();
            // The expected length comes from the game's own time-stun effect, looked up by name.
            var prefab = ((GameObject)SLMALoader.SDic["effects"]["E_Stun_TimeNinja"]).GetComponent<StunEffect>();
            Assert.Equal(prefab.stunTime * 18, stun.stunTime);
            Assert.True(stun.stunnedUntil > Time.time + 20);
            Assert.All(Colors(stun.gameObject), c => Assert.Equal(new Color(0, 1, 0), c));
            Assert.Equal(Team.Blue, stun.GetComponent<TeamHolder>().team);
            Assert.Null(gauntlet.GetComponent<Light>());

            // A second cast must lengthen the same StunEffect instead of adding another.
            var until = stun.stunnedUntil;
            Run(1);
            Cast(gauntlet, "Time");
            Run(1.1f);
            Assert.Same(stun, Assert.Single(enemy.GetComponentsInChildren<StunEffect>()));
            Assert.True(stun.stunnedUntil > until);
        }

        [Fact]
        public void RealityScalesEachRigByItsOwnFactorAcrossCasts()
        {
            Random.InitState(3);
            var gauntlet = Battle();
            var enemy = Spawn(Team.Red, 6);
            Cast(gauntlet, "Reality");
            Run(1.1f);

            var once = Scales(enemy);
            // Every factor lies between 1.1 and 3.1 and no two are equal, so each rig draws its
            // own factor.
            Assert.All(once, s => Assert.InRange(s, 1.1f, 3.1f));
            Assert.Equal(once.Length, once.Distinct().Count());
            Cast(gauntlet, "Reality");
            Run(1.1f);
            // Ratios to the first scales fall in the same range, widened by 0.01 for float
            // rounding.
            Assert.All(Scales(enemy).Zip(once), p => Assert.InRange(p.First / p.Second, 1.09f, 3.11f));
        }

        [Fact]
        public void SoulCopiesEnemiesWithinEightToTheCastersTeamWithAFifthOfTheHealth()
        {
            var gauntlet = Battle();
            // The enemy at 8 is on the edge of reach and the one at 9 is just outside it; Single
            // below proves that only one copy is made.
            var enemy = Spawn(Team.Red, 8, health: 200);
            enemy.data.mainRig.rotation = new Quaternion(0, 1, 0, 0);
            Spawn(Team.Red, 9);
            Cast(gauntlet, "Soul");
            Run(1.1f);

            // Skip(1) drops the caster, which the test expects to come first among the Blue units.
            var copy = Object.FindObjectsOfType<Unit>().Where(u => u.Team == Team.Blue).Skip(1).Single();
            Assert.Equal((enemy.data.mainRig.position, enemy.data.mainRig.rotation), (copy.data.mainRig.position, copy.data.mainRig.rotation));
            // 40 is a fifth of 200, and the enemy itself stays alive and unchanged.
            Assert.Equal(40, copy.data.health);
            Assert.All(Colors(copy.gameObject), c => Assert.Equal(new Color(1, 0.647059f, 0), c));
            Assert.True(enemy && !enemy.dead);
            Assert.Equal(200, enemy.unitBlueprint.health);
            Assert.All(Colors(enemy.gameObject), c => Assert.Equal(new Color(1, 1, 1), c));
        }

        [Fact]
        public void HeartTurnsEnemiesWithinFiveAndLeavesTheCasterItsGauntlet()
        {
            var gauntlet = Battle();
            var enemy = Spawn(Team.Red, 4, Sword, 400);
            enemy.data.health = 250;
            enemy.data.allRigs.AllRigs[1].position = new Vector3(4, 2, 1);
            var sword = enemy.WeaponHandler.rightWeapon;
            Cast(gauntlet, "Heart");
            Run(1.1f);

            var copy = Object.FindObjectsOfType<Unit>().Single(u => u.GetComponent<Heart>());
            Assert.False(enemy);
            Assert.Equal(Team.Blue, copy.Team);
            // The copy keeps the damaged 250 while its blueprint says 300.
            Assert.Equal((300f, 250f), (copy.unitBlueprint.health, copy.data.health));
            Assert.Equal(new Vector3(4, 2, 1), copy.data.allRigs.AllRigs[1].position);
            Assert.Null(copy.unitBlueprint.Mount);
            Assert.NotNull(copy.WeaponHandler.rightWeapon);
            // The old sword survives, detached, and the caster keeps the gauntlet.
            Assert.True(sword && sword.transform.parent == null);
            Assert.NotNull(gauntlet.transform.parent);
        }

        [Fact]
        public void SpaceBlinksToTheFarthestLivingEnemyWithinThirtyWithABlueSlash()
        {
            var gauntlet = Battle();
            // Of the enemies at 10, 25, 40 and 35, the one at 40 is dead and the one at 35 is
            // beyond 30, which leaves 25.
            Spawn(Team.Red, 10);
            var farthest = Spawn(Team.Red, 25);
            Spawn(Team.Red, 40).data.healthHandler.Die(true);
            Spawn(Team.Red, 35);
            Cast(gauntlet, "Space");
            Run(1.1f);

            var caster = gauntlet.transform.root.GetComponent<Unit>();
            Assert.Equal(farthest.data.mainRig.position, caster.data.mainRig.position);
            var slash = Object.FindObjectsOfType<ParticleSystem>().Single();
            // The slash stays at the origin, where the caster stood before the blink.
            Assert.Equal((new Color(0, 0, 1), true, new Vector3(0, 0, 0)), (slash.startColor, slash.isPlaying, slash.transform.position));
        }

        [Fact]
        public void SnapAfterSixCastsDestroysEveryOtherEnemyOnce()
        {
            var gauntlet = Battle();
            // At 20 to 24 these enemies lie outside Reality's reach of 7, so only the snap can
            // remove them.
            var enemies = Enumerable.Range(20, 5).Select(x => Spawn(Team.Red, x)).ToList();
            for (int i = 0; i < 6; i++)
                Cast(gauntlet, "Reality");
            Run(1.2f);
            Assert.Equal(new Color(2, 2, 2), gauntlet.GetComponent<Light>().color);
            Run(2);

            // Indices 0, 2 and 4 are gone and 1 and 3 remain, with three black particle systems
            // left.
            Assert.Equal(new[] { false, true, false, true, false }, enemies.Select(e => (bool)e));
            Assert.All(Object.FindObjectsOfType<ParticleSystem>(), s => Assert.Equal((new Color(0, 0, 0), 1f), (s.startColor, s.startSpeed)));
            Assert.Equal(3, Object.FindObjectsOfType<ParticleSystem>().Length);
            // Three more seconds remove nobody, so the snap happens once.
            Run(3);
            Assert.Equal(2, enemies.Count(e => e));
        }

        [Theory]
        [InlineData("Time", 8f)]
        [InlineData("Reality", 7f)]
        [InlineData("Heart", 5f)]
        public void StonesReachOnlyLivingEnemiesWithinTheirRadius(string stone, float radius)
        {
            var gauntlet = Battle();
            // The targets are an enemy exactly at the radius, one 0.5 beyond it, an ally and a
            // dead enemy.
            var targets = new[] { Spawn(Team.Red, radius), Spawn(Team.Red, radius + 0.5f), Spawn(Team.Blue, 1), Spawn(Team.Red, 1) };
            targets[3].data.healthHandler.Die(true);
            Cast(gauntlet, stone);
            Run(1.1f);

            // A target counts as reached if it is destroyed, stunned or scaled above 1, which
            // covers Heart, Time and Reality.
            Assert.Equal(new[] { true, false, false, false }, targets.Select(u => !u || u.GetComponentInChildren<StunEffect>() || Scales(u)[0] > 1));
        }
    }
}
