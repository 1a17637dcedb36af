// Stand-in for the game's content types (Landfall.TABS): IDs, entities, maps, items, weapons,
// projectiles, moves and the parts of them that the plug-in reaches into.
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.TABS
{
    public enum Team
    {
        Red,
        Blue
    }

    public record struct DatabaseID(int modID, int id);

    /// <summary>Each new entity gets its own GUID, as the game's editor gives each asset one.</summary>
    public class DatabaseEntity
    {
        static int next;
        public string Name;
        public DatabaseID GUID = new DatabaseID(0, next++);
    }

    public class LandfallUnitDatabase
    {
        static LandfallUnitDatabase database;

        public static LandfallUnitDatabase GetDatabase() => database ?? (database = new LandfallUnitDatabase());
    }

    public class MapAsset : ScriptableObject
    {
        DatabaseEntity entity;

        /// <summary>The map's entity, named after the asset.</summary>
        public DatabaseEntity Entity => entity ?? (entity = new DatabaseEntity { Name = name });
    }

    public class CharacterItem : MonoBehaviour
    {
        public DatabaseEntity Entity = new DatabaseEntity();

        public class Tag
        {
            public string value;
        }
    }

    public class WeaponItem : CharacterItem
    {
    }

    public class PropItem : CharacterItem
    {
    }

    public class SpecialAbility : CharacterItem
    {
        public List<Tag> tags = new List<Tag>();
    }

    public class ProjectileEntity : MonoBehaviour
    {
        public DatabaseEntity Entity = new DatabaseEntity();
    }

    public class Weapon : MonoBehaviour
    {
    }

    public class RangeWeapon : Weapon
    {
        public GameObject ObjectToSpawn;
    }

    public class TeslaCannon : MonoBehaviour
    {
        public GameObject hitEffect;
    }

    public class Explosion : MonoBehaviour
    {
        public float damage;
    }

    public class SpawnObject : MonoBehaviour
    {
        public int numberToSpawn;
    }

    public class ConditionalEvent : MonoBehaviour
    {
        public ConditionalEventInstance[] events;
    }

    public class ConditionalEventInstance
    {
        public EventCondition[] conditions;
    }

    public class EventCondition
    {
        public ConditionType conditionType;
        public float value;
        public int counter;

        public enum ConditionType
        {
            Spawned,
            SpawnedRounded
        }
    }
}
