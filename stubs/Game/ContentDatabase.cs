// Stand-in for the game's content database (DM): the private tables that the plug-in reads and writes
// by name, filled once with a few of the game's own maps and the prefabs that the plug-in looks up.
using System;
using System.Collections.Generic;
using System.Linq;
using Landfall.TABS;
using UnityEngine;

namespace DM
{
    public class ContentDatabase
    {
        static ContentDatabase instance;

        public AssetLoader AssetLoader { get; } = new AssetLoader();

        public LandfallContentDatabase LandfallContentDatabase { get; }

        public static ContentDatabase Instance() => instance ?? (instance = new ContentDatabase());

        ContentDatabase()
        {
            var maps = new[] { "Simulation", "Farmer", "Viking Village" }.Select(n => new MapAsset { name = n }).ToArray();
            var moves = new[] { Slash(), DodgePunch(), CannonBarrage() };
            var beam = FocusBeam();
            LandfallContentDatabase = new LandfallContentDatabase(maps, moves, beam);
            foreach (var map in maps)
                AssetLoader.Add(map.Entity.GUID, map);
            foreach (var move in moves)
                AssetLoader.Add(move.GetComponent<SpecialAbility>().Entity.GUID, move);
            AssetLoader.Add(beam.GetComponent<ProjectileEntity>().Entity.GUID, beam);
            AssetLoader.Add(new DatabaseEntity().GUID, TimeStun());
        }

        static GameObject Asset(string name, GameObject parent, params Type[] components)
        {
            var g = new GameObject(name, true);
            g.transform.SetParent(parent?.transform);
            foreach (var type in components)
                g.AddComponent(type);
            return g;
        }

        static GameObject Particles(string name, GameObject parent)
        {
            var g = Asset(name, parent, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            g.GetComponent<Renderer>().sharedMaterials = new[] { new Material() };
            return g;
        }

        static GameObject Move(string name, string tag)
        {
            var g = Asset(name, null, typeof(SpecialAbility));
            g.GetComponent<SpecialAbility>().tags.Add(new CharacterItem.Tag { value = tag });
            return g;
        }

        static GameObject TimeStun()
        {
            var g = Asset("E_Stun_TimeNinja", null, typeof(StunEffect));
            Particles("Clock", g);
            return g;
        }

        static GameObject Slash()
        {
            var g = Move("Move_Shogun_Slash", "Shogun");
            Particles("Slash", g);
            return g;
        }

        static GameObject DodgePunch()
        {
            var g = Move("Superboxer_DodgPunch", "Superboxer");
            Particles("Punch", g);
            Particles("Dust", g);
            return g;
        }

        static GameObject CannonBarrage()
        {
            var g = Move("Move_Cannon_Barrage", "Cannon");
            g.AddComponent<SpawnObject>().numberToSpawn = 10;
            g.AddComponent<ConditionalEvent>().events = new[]
            {
                new ConditionalEventInstance { conditions = new[]
                {
                    new EventCondition { conditionType = EventCondition.ConditionType.SpawnedRounded, value = 3, counter = 3 },
                    new EventCondition { conditionType = EventCondition.ConditionType.Spawned, value = 1, counter = 1 },
                } },
                new ConditionalEventInstance { conditions = new[] { new EventCondition { conditionType = EventCondition.ConditionType.SpawnedRounded, value = 2, counter = 2 } } },
            };
            Asset("Cannonball", g, typeof(Renderer)).GetComponent<Renderer>().sharedMaterials = new[] { new Material() };
            Particles("Smoke", g);
            return g;
        }

        static GameObject FocusBeam()
        {
            var g = Asset("P_FocusBeam", null, typeof(ProjectileEntity));
            Asset("Beam", g, typeof(LineRenderer));
            var cannon = Asset("Cannon", g, typeof(TeslaCannon)).GetComponent<TeslaCannon>();
            cannon.hitEffect = Asset("Hit", g);
            Asset("Explosion", cannon.hitEffect, typeof(Explosion)).GetComponent<Explosion>().damage = 3;
            return g;
        }
    }

    public class AssetLoader
    {
        readonly Dictionary<DatabaseID, UnityEngine.Object> m_nonStreamableAssets = new Dictionary<DatabaseID, UnityEngine.Object>();

        internal void Add(DatabaseID id, UnityEngine.Object asset) => m_nonStreamableAssets.Add(id, asset);

        internal IEnumerable<UnityEngine.Object> Assets => m_nonStreamableAssets.Values;
    }

    public class LandfallContentDatabase
    {
        MapAsset[] m_orderedMapAssets;
        Dictionary<DatabaseID, int> m_mapAssetIndexLookup;
        Dictionary<DatabaseID, GameObject> m_unitBases = new Dictionary<DatabaseID, GameObject>();
        Dictionary<DatabaseID, GameObject> m_weapons = new Dictionary<DatabaseID, GameObject>();
        Dictionary<DatabaseID, GameObject> m_projectiles;
        Dictionary<DatabaseID, GameObject> m_combatMoves;
        Dictionary<DatabaseID, GameObject> m_characterProps = new Dictionary<DatabaseID, GameObject>();

        internal LandfallContentDatabase(MapAsset[] maps, GameObject[] moves, GameObject projectile)
        {
            m_orderedMapAssets = maps;
            m_mapAssetIndexLookup = maps.Select((m, i) => (m, i)).ToDictionary(p => p.m.Entity.GUID, p => p.i);
            m_combatMoves = moves.ToDictionary(m => m.GetComponent<SpecialAbility>().Entity.GUID);
            m_projectiles = new Dictionary<DatabaseID, GameObject> { [projectile.GetComponent<ProjectileEntity>().Entity.GUID] = projectile };
        }
    }
}
