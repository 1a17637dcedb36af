/*
 * Shared helpers for the tests. The plug-in is loaded once through the BepInEx chainloader,
 * private database tables are read by reflection, and scenes, units, casts and time steps are each
 * set up in one call. Battle calls Start before LoadScene so that the gauntlet can be found when
 * the caster spawns.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using Landfall.TABS;
using UnityEngine;
using Xunit;

// The engine's world, the game's content and UManager are process-wide, as in the game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Thanos.Tests
{
    /// <summary>The host's part, shared by the tests: the plug-in is started once per run.</summary>
    static class Host
    {
        /// <summary>
        /// Lazy runs the load once per process, however many tests call Start.
        /// </summary>
        static readonly Lazy<GameObject> manager = new Lazy<GameObject>(() => BepInEx.Bootstrap.Chainloader.Load(typeof(Main).Assembly));

        public static void Start() => _ = manager.Value;

        /// <summary>
        /// A renamed field makes GetField return null, and the call then throws.
        /// </summary>
        public static object Table(string field) => typeof(DM.LandfallContentDatabase)
            .GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DM.ContentDatabase.Instance().LandfallContentDatabase);

        /// <summary>
        /// Single throws unless exactly one weapon carries this name.
        /// </summary>
        public static GameObject Gauntlet => ((System.Collections.Generic.Dictionary<DatabaseID, GameObject>)Table("m_weapons")).Values.Single(w => w.name == "无限手套攻击");

        public static System.Collections.Generic.IEnumerable<Color> Colors(GameObject g) =>
            g.GetComponentsInChildren<Renderer>().SelectMany(r => r.sharedMaterials).Select(m => m.color);

        public static GameObject Sword => AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes("Sword: WeaponItem RangeWeapon")).LoadAllAssets<GameObject>()[0];

        /// <summary>
        /// The spawn rotation is default, which is all zeros rather than the identity.
        /// </summary>
        public static Unit Spawn(Team team, float x, GameObject weapon = null, float health = 100f) =>
            new UnitBlueprint { health = health, RightWeapon = weapon }.Spawn(new Vector3(x, 0, 0), default, team)[0].GetComponent<Unit>();

        /// <summary>A new scene with a Blue unit holding the gauntlet at the origin, started.</summary>
        public static InfinityGauntlet Battle()
        {
            Start();
            Engine.LoadScene();
            var gauntlet = Spawn(Team.Blue, 0, Gauntlet).GetComponentInChildren<InfinityGauntlet>();
            Engine.Frame(0.1f);
            return gauntlet;
        }

        /// <summary>
        /// The stone name must match a private method that returns IEnumerator.
        /// </summary>
        public static void Cast(InfinityGauntlet gauntlet, string stone) => gauntlet.StartCoroutine(
            (IEnumerator)typeof(InfinityGauntlet).GetMethod(stone, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gauntlet, null));

        public static void Run(float seconds)
        {
            // The frame count is seconds times ten, rounded: 1.1 gives 11 frames and 9.5 gives 95.
            for (int i = 0; i < Math.Round(seconds * 10); i++)
                Engine.Frame(0.1f);
        }
    }
}
