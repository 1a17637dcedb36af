// Stand-in for the game's units (Landfall.TABS): blueprints that spawn units, the unit's components,
// health and weapons, and the AI component types that blueprints carry.
using System;
using System.Collections.Generic;
using System.Linq;
using Landfall.TABS.AI.Components;
using UnityEngine;

namespace Landfall.TABS
{
    public class Unit : MonoBehaviour
    {
        public DatabaseEntity Entity = new DatabaseEntity();
        public DataHandler data;
        public WeaponHandler WeaponHandler;
        public UnitBlueprint unitBlueprint;
        public bool dead;

        public Team Team => data.team;

        /// <summary>Targets the nearest living enemy, as the game's AI does.</summary>
        void Update()
        {
            data.targetData = FindObjectsOfType<Unit>().Where(u => u.Team != Team && !u.dead)
                .OrderBy(u => Vector3.Distance(u.data.mainRig.position, data.mainRig.position)).FirstOrDefault()?.data;
        }
    }

    public class DataHandler : MonoBehaviour
    {
        public Team team;
        public DataHandler targetData;
        public Rigidbody mainRig, hip;
        public RigidbodyHolder allRigs;
        public HealthHandler healthHandler;
        public float health, fallTime;
        public bool Dead;
    }

    public class RigidbodyHolder
    {
        public Rigidbody[] AllRigs;
    }

    public class WeaponHandler : MonoBehaviour
    {
        public Weapon rightWeapon, leftWeapon;
    }

    public class HealthHandler : MonoBehaviour
    {
        readonly List<Action> damageActions = new List<Action>();

        public void AssignDamageAction(Action action) => damageActions.Add(action);

        /// <summary>The host's damage: lowers health, calls the damage actions, and kills at zero.</summary>
        public void TakeDamage(float damage)
        {
            var data = GetComponent<DataHandler>();
            data.health -= damage;
            damageActions.ToList().ForEach(a => a());
            if (data.health <= 0 && !data.Dead)
                Die();
        }

        public void Die(bool instant = false)
        {
            GetComponent<DataHandler>().Dead = true;
            GetComponent<Unit>().dead = true;
        }
    }

    public class UnitBlueprint : ScriptableObject
    {
        static readonly Material skin = new Material();
        static readonly string[] rigNames = { "Hip", "Torso", "Head" };

        public DatabaseEntity Entity = new DatabaseEntity();
        public float health = 100f;
        public GameObject RightWeapon, LeftWeapon;
        public bool holdinigWithTwoHands;
        public UnitBlueprint Mount;
        UnitBlueprint[] Riders = new UnitBlueprint[0];
        public List<IMovementComponent> MovementComponents = new List<IMovementComponent>();
        public ITargetingComponent TargetingComponent;

        /// <summary>
        /// Spawns the unit (its rigs from the hip at position upward, its weapons copied from the
        /// blueprint) and then one unit per rider; the unit comes first in the result.
        /// </summary>
        public GameObject[] Spawn(Vector3 position, Quaternion rotation, Team team, float size = 1f)
        {
            var root = new GameObject(Entity.Name);
            root.transform.position = position;
            root.transform.rotation = rotation;
            var rigs = rigNames.Select((rigName, i) =>
            {
                var rig = new GameObject(rigName);
                rig.transform.SetParent(root.transform);
                rig.transform.position = position + Vector3.up * (0.5f * i * size);
                rig.transform.rotation = rotation;
                rig.transform.localScale *= size;
                rig.AddComponent<Renderer>().sharedMaterials = new[] { skin };
                return rig.AddComponent<Rigidbody>();
            }).ToArray();
            var data = root.AddComponent<DataHandler>();
            data.team = team;
            data.mainRig = data.hip = rigs[0];
            data.allRigs = new RigidbodyHolder { AllRigs = rigs };
            data.health = health;
            data.healthHandler = root.AddComponent<HealthHandler>();
            var unit = root.AddComponent<Unit>();
            unit.data = data;
            unit.unitBlueprint = this;
            unit.WeaponHandler = root.AddComponent<WeaponHandler>();
            unit.WeaponHandler.rightWeapon = Hold(RightWeapon, root.transform);
            unit.WeaponHandler.leftWeapon = Hold(LeftWeapon, root.transform);
            return Riders.SelectMany(r => r.Spawn(position, rotation, team, size)).Prepend(root).ToArray();
        }

        static Weapon Hold(GameObject weapon, Transform hand)
        {
            if (weapon == null)
                return null;
            var copy = Instantiate(weapon, hand);
            copy.transform.position = hand.position;
            return copy.GetComponent<Weapon>();
        }
    }
}

namespace Landfall.TABS.AI.Components
{
    public interface IMovementComponent
    {
    }

    public interface ITargetingComponent
    {
    }

    public struct EnemyLeastWeightTargeting : ITargetingComponent
    {
    }
}

namespace Landfall.TABS.AI.Components.Modifiers
{
    public struct KeepPreferredDistance : IMovementComponent
    {
    }
}
