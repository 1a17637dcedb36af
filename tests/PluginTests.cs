/*
 * Checks what the plug-in leaves behind once started: its Main object surviving scene loads, the
 * two embedded bundles, the bundle map appended to the map list, bundle objects registered in the
 * content database, the gauntlet's beam, and recoloured copies of the moves. The registration test
 * swaps the static database and the Thanos bundle for its own and restores both in finally, so
 * later tests in the serial run see the real ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Landfall.TABS;
using UnityEngine;
using Xunit;
using static Thanos.Tests.Host;
using Object = UnityEngine.Object;

namespace Thanos.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The table must be a DatabaseID-to-GameObject dictionary, or the cast throws.
        /// </summary>
        static Dictionary<DatabaseID, GameObject> Kind(string field) => (Dictionary<DatabaseID, GameObject>)Table(field);

        [Fact]
        public void HostStartsThePluginWhichStaysThroughSceneLoads()
        {
            Start();
            Engine.LoadScene();

            // One Main named Thanos remains after a fresh scene, so it outlives the load.
            Assert.Equal("Thanos", Object.FindObjectsOfType<Main>().Single().gameObject.name);
            Assert.NotNull(Gauntlet);
        }

        [Fact]
        public void BothBundlesLoadFromTheEmbeddedResources()
        {
            Start();

            // Order matters here: the Thanos object comes before the gauntlet, and the maps bundle
            // holds nothing.
            Assert.Equal(new[] { "Thanos", "无限手套攻击" }, UManager.ThanosBundle.LoadAllAssets<GameObject>().Select(g => g.name));
            Assert.Single(UManager.ThanosBundle.LoadAllAssets<MapAsset>());
            Assert.Empty(UManager.MapsBundle.LoadAllAssets<Object>());
        }

        [Fact]
        public void BundleMapGoesToTheEndOfTheMapList()
        {
            Start();
            var maps = (MapAsset[])Table("m_orderedMapAssets");
            var map = UManager.ThanosBundle.LoadAllAssets<MapAsset>()[0];

            // The bundle map is the fourth of four, and the index lookup agrees at 3.
            Assert.Equal(4, maps.Length);
            Assert.Same(map, maps[3]);
            Assert.Equal(3, ((Dictionary<DatabaseID, int>)Table("m_mapAssetIndexLookup"))[map.Entity.GUID]);
        }

        [Fact]
        public void EachBundleObjectIsRegisteredByItsFirstKindUnderOneCounter()
        {
            Start();
            var database = typeof(DM.ContentDatabase).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            var (game, bundle) = (database.GetValue(null), UManager.ThanosBundle);
            // The real database and bundle are saved first, then the instance field is cleared
            // before this test's Init.
            database.SetValue(null, null);
            // Both carries two kinds so the test can show that only the first kind, Unit, counts;
            // Sword is the one weapon.
            UManager.ThanosBundle = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes(
                "Both: Unit WeaponItem\nBolt: ProjectileEntity\nRoar: SpecialAbility\nCrown: PropItem\nSword: WeaponItem RangeWeapon\n"));
            try
            {
                UManager.Init(LandfallUnitDatabase.GetDatabase());

                var assets = (Dictionary<DatabaseID, Object>)typeof(DM.AssetLoader).GetField("m_nonStreamableAssets", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(DM.ContentDatabase.Instance().AssetLoader);
                var kinds = new[] { "m_unitBases", "m_projectiles", "m_combatMoves", "m_characterProps", "m_weapons" };
                var names = new[] { "Both", "Bolt", "Roar", "Crown", "Sword" };
                // IDs share index -8 and one counter across kinds, numbered 0 to 4 in bundle
                // order.
                for (int n = 0; n < 5; n++)
                {
                    Assert.Equal(names[n], assets[new DatabaseID(-8, n)].name);
                    Assert.Equal(names[n], Kind(kinds[n])[new DatabaseID(-8, n)].name);
                }
                Assert.Single(Kind("m_weapons"));
                var sword = Kind("m_weapons").Values.Single();
                // A weapon not named like the gauntlet gets neither the gauntlet component nor a
                // beam.
                Assert.Null(sword.GetComponent<InfinityGauntlet>());
                Assert.Null(sword.GetComponent<RangeWeapon>().ObjectToSpawn);
            }
            finally
            {
                // This restore runs even when an assertion fails.
                database.SetValue(null, game);
                UManager.ThanosBundle = bundle;
            }
        }

        [Fact]
        public void GauntletFiresAPurplePooledBeamWithTheExplosionTimes200()
        {
            Start();
            var beam = Gauntlet.GetComponent<RangeWeapon>().ObjectToSpawn;
            var line = beam.GetComponentInChildren<LineRenderer>();
            var focusBeam = (GameObject)SLMALoader.SDic["projectiles"]["P_FocusBeam"];

            Assert.NotNull(Gauntlet.GetComponent<InfinityGauntlet>());
            Assert.Equal("ThanosBeam", beam.name);
            Assert.Same(SLMA.UPool.MyPool.Pooler.transform, beam.transform.parent);
            // The beam line is an over-bright purple at both ends.
            Assert.Equal((new Color(1.2f, 0, 1.2f), new Color(1.2f, 0, 1.2f)), (line.startColor, line.endColor));
            // 600 against the game's 3 is the factor of 200.
            Assert.Equal(600, beam.GetComponentInChildren<TeslaCannon>().hitEffect.GetComponentInChildren<Explosion>().damage);
            Assert.Equal(3, focusBeam.GetComponentInChildren<TeslaCannon>().hitEffect.GetComponentInChildren<Explosion>().damage);
        }

        [Fact]
        public void ThanosMovesAreRetaggedAndRecolouredCopiesOfTheGamesMoves()
        {
            Start();
            // The Thanos moves are looked up under the pool by object name.
            var pooled = SLMA.UPool.MyPool.Pooler.GetComponentsInChildren<SpecialAbility>();
            var punch = pooled.First(a => a.gameObject.name == "PowerPunch");
            var strike = pooled.First(a => a.gameObject.name == "MeteoritesStrike");
            var gamePunch = (GameObject)SLMALoader.SDic["moves"]["Superboxer_DodgPunch"];
            var gameBarrage = (GameObject)SLMALoader.SDic["moves"]["Move_Cannon_Barrage"];

            Assert.Equal("Thanos", Assert.Single(punch.tags).value);
            Assert.All(Colors(punch.gameObject), c => Assert.Equal(new Color(2, 0, 2), c));
            Assert.Equal("Thanos", Assert.Single(strike.tags).value);
            // The strike spawns 120 where the game's barrage spawns 10; its first event's
            // conditions become 45 and 1, and its second event's condition becomes 2.
            Assert.Equal(120, strike.GetComponent<SpawnObject>().numberToSpawn);
            Assert.All(Colors(strike.gameObject), c => Assert.Equal(new Color(3, 0, 0), c));
            var events = strike.GetComponent<ConditionalEvent>().events;
            Assert.Equal(new[] { (45f, 45), (1f, 1) }, events[0].conditions.Select(c => (c.value, c.counter)));
            Assert.Equal(2, events[1].conditions[0].value);

            // The game's own moves keep their tags, counts and white colours, so the plug-in
            // edited copies.
            Assert.Equal("Superboxer", Assert.Single(gamePunch.GetComponent<SpecialAbility>().tags).value);
            Assert.Equal("Cannon", Assert.Single(gameBarrage.GetComponent<SpecialAbility>().tags).value);
            Assert.Equal(10, gameBarrage.GetComponent<SpawnObject>().numberToSpawn);
            Assert.Equal(3, gameBarrage.GetComponent<ConditionalEvent>().events[0].conditions[0].value);
            Assert.All(Colors(gamePunch).Concat(Colors(gameBarrage)), c => Assert.Equal(new Color(1, 1, 1), c));
        }

        [Fact]
        public void RegisteringTheSameBundleAgainThrows()
        {
            Start();

            // Start already registered the bundle, so a second Init over it throws.
            Assert.Throws<ArgumentException>(() => UManager.Init(LandfallUnitDatabase.GetDatabase()));
        }
    }
}
