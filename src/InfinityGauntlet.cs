/*
 * Gives a unit a timed ability cycle: Update adds frame time to charge, and once ten seconds have
 * built up while the unit has a target it starts one of five coroutines at random. Each coroutine
 * shows a coloured light on this object for one second, then acts on enemy units near this object,
 * then increments casts and zeroes charge. After six finished casts, Snap runs once with a longer
 * light and removes every other live enemy. All casts share the charge, casts and snapped fields
 * and the unit found in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Security.Policy;
using SLMAcore;
using I2.Loc;
using PoolManager;

using UnityEngine;
using Landfall.TABS.AI.Components;
using Landfall.TABS.AI.Components.Modifiers;
using Landfall.TABS.AI.Components.Tags;
using Landfall.TABS;

using HarmonyLib;
using Landfall.TABS.ActionMenu;

public class InfinityGauntlet : MonoBehaviour

{
    /// <summary>
    /// Root Unit of this object's hierarchy; Start must run before Update reads its target data and
    /// team.
    /// </summary>
    Unit unit;

    /// <summary>
    /// Seconds built up toward the next cast. Ten or more triggers one.
    /// </summary>
    float charge;

    /// <summary>
    /// Counts finished casts, including Snap. Space adds nothing when it finds no target.
    /// </summary>
    int casts = 0;

    /// <summary>
    /// Keeps Snap to a single run once casts reaches six.
    /// </summary>
    bool snapped;

    void Start()
    {
        unit = gameObject.transform.root.gameObject.GetComponent<Unit>();
        snapped = false;
    }

    void Update()
    {
        if (charge >= 10 && unit.data.targetData != null)
        {
            // The charge restarts with the cast, so the one-second wait starts no other.
            charge = 0;
            // Truncating the float draw picks the case. For example, 3.7 becomes 3 and runs Soul.
            switch ((int)UnityEngine.Random.Range(1f, 6f))
            {
                
                case 1:
                    StartCoroutine(Time());
                    break;

                case 2:
                    StartCoroutine(Reality());
                    break;

                case 3:
                    StartCoroutine(Soul());
                    break;

                case 4:
                    StartCoroutine(Heart());
                    break;

                case 5:
                    StartCoroutine(Space());
                    break;
            }
        }
        
            
        else
        if (casts >= 6 && !snapped)
        {
            // This branch is reached only while no stone fires, so a ready cast with a target
            // takes priority over Snap. Charge keeps building only when neither branch runs.
            StartCoroutine(Snap());
            snapped = true;
            charge = 0;
        }
        else
            charge += UnityEngine.Time.deltaTime;
    }
    /// <summary>
    /// Stuns enemies within 8 units for eighteen times the prefab's stun time, with green
    /// particles.
    /// </summary>
    IEnumerator Time()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(0, 1, 0);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        foreach (Unit enemy in FindObjectsOfType<Unit>().Where(IsTimeTarget).ToArray())
        {
            // The prefab is copied under the pool object, so the green tint and longer stun change
            // only this copy.
            GameObject stun = Instantiate((GameObject)SLMALoader.SDic["effects"]["E_Stun_TimeNinja"], SLMA.UPool.MyPool.Pooler.transform);

            stun.GetComponentInChildren<StunEffect>().stunTime *= 18f;

            foreach (ParticleSystemRenderer particleRenderer in stun.GetComponentsInChildren<ParticleSystemRenderer>())
            {
                foreach (Material material in particleRenderer.materials)
                {
                    material.color = new Color(0, 1, 0);
                }
            }

            // A null result makes the code build its own effect from the copy on the enemy's root.
            UnitEffectBase stunEffect = UnitEffectBase.AddEffectToTarget(enemy.transform.gameObject, stun.GetComponent<UnitEffectBase>());

            if (stunEffect == null)
            {

                GameObject effect = Instantiate(stun, enemy.transform.root);

                effect.transform.position = enemy.transform.position;

                effect.transform.rotation = Quaternion.LookRotation(enemy.data.mainRig.position);

                stunEffect = effect.GetComponent<UnitEffectBase>();

                // Ties the new effect to the caster's root so it belongs to that side.
                TeamHolder.AddTeamHolder(effect, transform.root.gameObject);

                stunEffect.DoEffect();

            }
            stunEffect.transform.rotation = Quaternion.LookRotation(enemy.data.mainRig.position);


            // Ping runs on both paths, whether the effect came back from AddEffectToTarget or was
            // built here.
            stunEffect.Ping();

            // Only the template copy is destroyed. The effect applied to the enemy stays.
            Destroy(stun);
        }

        casts++;
        // Zeroes charge again, so charge built up during the one-second wait is lost and the next
        // cast needs a full ten seconds.
        charge = 0;
    }

    /// <summary>
    /// Teleports the caster to the farthest live enemy within 30 units of its hip and leaves a blue
    /// slash where the caster stood.
    /// </summary>
    IEnumerator Space()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(0, 0, 1);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        Unit[] array = FindObjectsOfType<Unit>().Where(IsSpaceTarget).ToArray();
        // With no target the coroutine ends here, so casts and charge stay unchanged.
        if (array.Length == 0)
            yield break;

        // Linear scan for the largest distance. On ties the earlier unit in the array wins.
        Unit farthest = array[0];
        for (int i = 0; i < array.Length; i++)
        {
            if (Vector3.Distance(array[i].data.mainRig.transform.position, transform.position) > Vector3.Distance(farthest.data.mainRig.transform.position, transform.position))
            {
                farthest = array[i];
            }
        }

        // The move's particle object is copied once and tinted, then a second copy at the caster
        // is played, before Blink moves the caster.
        GameObject slash = Instantiate(((GameObject)SLMALoader.SDic["moves"]["Move_Shogun_Slash"]).GetComponentInChildren<ParticleSystem>().gameObject, SLMA.UPool.MyPool.Pooler.transform);
        slash.GetComponentInChildren<ParticleSystem>().startColor = new Color(0, 0, 1);

        Instantiate(slash, this.unit.data.mainRig.position, this.unit.data.mainRig.rotation).GetComponentInChildren<ParticleSystem>().Play();

        BlinkEffect.Blink(unit.data, farthest.data.mainRig, null);

        casts++;
        charge = 0;
    }

    /// <summary>
    /// For each unit on another team within 8 units, spawns a copy on the caster's team at that
    /// unit's position, with 20% of the blueprint health and orange materials. The original unit
    /// stays.
    /// </summary>
    IEnumerator Soul()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(1, 0.647059f, 0);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        Team team = unit.data.team;

        // Unlike the other filters, this one does not skip dead units.
        Unit[] array = FindObjectsOfType<Unit>().Where(other => Vector3.Distance(other.data.mainRig.transform.position, transform.position) <= 8f && other.Team != team).ToArray();
        foreach (Unit enemy in array)
        {
            UnitBlueprint unitBlueprint = Instantiate(enemy.unitBlueprint, SLMA.UPool.MyPool.Pooler.transform);
            unitBlueprint.health *= 0.2f;

            // Only the first spawned object is recoloured.
            Renderer[] renderers = unitBlueprint.Spawn(enemy.data.mainRig.position, enemy.data.mainRig.rotation, team, 1f)[0].GetComponentsInChildren<Renderer>();
            Debug.Log("Gods");

            for (int i = 0; i < renderers.Length; i++)
            {
                foreach (Material material in renderers[i].materials)
                {
                    material.color = new Color(1, 0.647059f, 0);
                }
            }
        }

        casts++;
        charge = 0;
    }

    /// <summary>
    /// Enlarges every rigidbody of each live enemy within 7 units by a factor from 1.1 to 3.1,
    /// drawn once per rig.
    /// </summary>
    IEnumerator Reality()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(1, 0, 0);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        {
            Unit[] array = FindObjectsOfType<Unit>().Where(IsRealityTarget).ToArray();
            foreach (Unit enemy in array)
            {
                foreach (Rigidbody rigidbody in enemy.data.allRigs.AllRigs)
                {
                    rigidbody.transform.localScale *= 1 + UnityEngine.Random.Range(0.1f, 2.1f);
                }

            }
        }

        casts++;
        charge = 0;
    }

    /// <summary>
    /// Kills each live enemy within 5 units and replaces it with a copy on the other side that
    /// keeps its pose, velocity and remaining health.
    /// </summary>
    IEnumerator Heart()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(1, 1, 0);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        Unit[] array = FindObjectsOfType<Unit>().Where(IsHeartTarget).ToArray();
        foreach (Unit enemy in array)
        {

            {
                // Stores health before the kill so the copy can be given the same value below.
                float health = enemy.data.health;
                enemy.dead = true;
                enemy.data.Dead = true;
                enemy.data.healthHandler.Die(true);
                enemy.data.health = -1;
                // Weapons are detached before the original is destroyed.
                if (enemy.WeaponHandler.rightWeapon != null)
                {
                    enemy.WeaponHandler.rightWeapon.transform.SetParent(null);
                }
                if (enemy.WeaponHandler.leftWeapon != null)
                {
                    enemy.WeaponHandler.leftWeapon.transform.SetParent(null);
                }

                // The blueprint copy drops mount and riders and gets new movement and targeting.
                // Its weapons come over only from hands that held one.
                UnitBlueprint unitBlueprint = Instantiate(enemy.unitBlueprint);
                unitBlueprint.Entity.Name = "`";
                unitBlueprint.Mount = null;
                SLMA.s.SetField(unitBlueprint, "Riders", new UnitBlueprint[0]);
                unitBlueprint.MovementComponents = new List<IMovementComponent>
                {
                    default(KeepPreferredDistance)
                };
                unitBlueprint.TargetingComponent = default(EnemyLeastWeightTargeting);
                unitBlueprint.health = enemy.unitBlueprint.health * 0.75f;
                unitBlueprint.holdinigWithTwoHands = enemy.unitBlueprint.holdinigWithTwoHands;
                if (enemy.WeaponHandler != null && enemy.WeaponHandler.rightWeapon != null)
                {
                    unitBlueprint.RightWeapon = enemy.unitBlueprint.RightWeapon;
                }
                if (enemy.WeaponHandler != null && enemy.WeaponHandler.leftWeapon != null)
                {
                    unitBlueprint.LeftWeapon = enemy.unitBlueprint.LeftWeapon;
                }
                // The copy spawns 1000 units above the enemy, then the loop moves each rig onto
                // the original's. Blue becomes Red, and any other team becomes Blue.
                GameObject spawned = unitBlueprint.Spawn(enemy.data.mainRig.position + Vector3.up * 1000f, enemy.data.mainRig.rotation, enemy.Team == Team.Blue ? Team.Red : Team.Blue, 1f)[0];
                Unit copy = spawned.GetComponent<Unit>();
                Rigidbody[] enemyRigs = enemy.data.allRigs.AllRigs;
                Rigidbody[] copyRigs = copy.data.allRigs.AllRigs;

                spawned.transform.localScale = enemy.transform.localScale;
                // Rigs are paired by index, so the copy must have no more rigs than the original.
                for (int i = 0; i < copyRigs.Length; i++)
                {
                    copyRigs[i].transform.localScale = enemyRigs[i].transform.localScale;
                    copyRigs[i].transform.position = enemyRigs[i].transform.position;
                    copyRigs[i].transform.rotation = enemyRigs[i].transform.rotation;
                    copyRigs[i].velocity = enemyRigs[i].velocity;
                }
                copy.data.fallTime = 0.3f;
                copy.data.health = health;

                copy.gameObject.AddComponent<Heart>();

                Destroy(enemy.gameObject);
            }



        }

        casts++;
        charge = 0;
    }

    /// <summary>
    /// After a two-second light with range nine times the default, kills alternate live enemies at
    /// any distance and plays a slowed black slash at each.
    /// </summary>
    IEnumerator Snap()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 9f;
        light.color = new Color(2, 2, 2);
        yield return new WaitForSeconds(2f);

        Destroy(light);

        {
            int parity = 0;
            foreach (Unit enemy in FindObjectsOfType<Unit>().Where(IsSnapTarget).ToArray())
            {
                // parity flips between 0 and 1, so only the 1st, 3rd, 5th... enemy in the array dies.
                // For example, 5 enemies lose 3.
                if(parity== 0)
                {
                    enemy.dead = true;
                    enemy.data.Dead = true;
                    enemy.data.healthHandler.Die(true);
                    enemy.data.health = -1;

                    // A new slash template is copied for each killed enemy, then copied again at
                    // the enemy's rig and played.
                    GameObject slash = Instantiate(((GameObject)SLMALoader.SDic["moves"]["Move_Shogun_Slash"]).GetComponentInChildren<ParticleSystem>().gameObject, SLMA.UPool.MyPool.Pooler.transform);

                    slash.GetComponentInChildren<ParticleSystem>().startColor = new Color(0, 0, 0);
                    slash.GetComponentInChildren<ParticleSystem>().startSpeed *= 0.2f;



                    GameObject slashCopy = Instantiate(slash, enemy.data.mainRig.position, enemy.data.mainRig.rotation);
                    slashCopy.GetComponentInChildren<ParticleSystem>().Play();
                    Destroy(enemy.gameObject);

                    parity++;
                }
                else
                {
                    parity = 0;

                }

            }
        }

        casts++;
        charge = 0;
    }

    /// <summary>
    /// Live units on another team within 8 units of this object's position.
    /// </summary>
    bool IsTimeTarget(Unit other)
    {
        return Vector3.Distance(other.data.mainRig.transform.position, transform.position) <= 8f && unit.Team != other.Team && !other.dead;
    }

    bool IsSpaceTarget(Unit other)
    {
        // Measured from the hip rather than the main rig, with the larger 30-unit radius, and uses
        // data.Dead rather than the unit's dead flag.
        return Vector3.Distance(other.data.hip.transform.position, transform.position) <= 30f && unit.Team != other.Team && !other.data.Dead;
    }
    bool IsRealityTarget(Unit other)
    {
        return Vector3.Distance(other.data.mainRig.transform.position, transform.position) <= 7f && unit.Team != other.Team && !other.dead;
    }
    bool IsHeartTarget(Unit other)
    {
        return Vector3.Distance(other.data.mainRig.transform.position, transform.position) <= 5f && unit.Team != other.Team && !other.dead;
    }
    bool IsSnapTarget(Unit other)
    {
        // The billion-unit radius lets any live enemy on the map qualify.
        return Vector3.Distance(other.data.mainRig.transform.position, transform.position) <= 1000000000f && unit.Team != other.Team && !other.dead;
    }
}
