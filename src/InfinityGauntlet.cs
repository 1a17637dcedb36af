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
    Unit unit;

    float C;

    int counts = 0;

    bool snaps;

    void Start()
    {
        // The component sits somewhere under the unit, so the Unit is taken from the root object.
        unit = gameObject.transform.root.gameObject.GetComponent<Unit>();
        snaps = false;
    }

    void Update()
    {
        if (C >= 10 && unit.data.targetData != null)
        {
            // The charge restarts with the cast, so the one-second wait starts no other.
            C = 0;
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
        if (counts >= 6 && !snaps)
        {
            StartCoroutine(Snap());
            snaps = true;
            C = 0;
        }
        else
            C += UnityEngine.Time.deltaTime;
    }
    IEnumerator Time()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(0, 1, 0);
        // Each power shows a coloured light for one second before it acts, so the cast can be read
        // ahead of its effect.
        yield return new WaitForSeconds(1f);

        Destroy(light);

        foreach (Unit units in FindObjectsOfType<Unit>().Where(IsTimeTarget).ToArray())
        {
            GameObject stun = Instantiate((GameObject)SLMALoader.SDic["effects"]["E_Stun_TimeNinja"], SLMA.UPool.MyPool.Pooler.transform);

            // Multiplies the stun duration of the loaded prefab by 18.
            stun.GetComponentInChildren<StunEffect>().stunTime *= 18f;

            foreach (ParticleSystemRenderer particleRenderer in stun.GetComponentsInChildren<ParticleSystemRenderer>())
            {
                foreach (Material material in particleRenderer.materials)
                {
                    material.color = new Color(0, 1, 0);
                }
            }

            UnitEffectBase propEffect = UnitEffectBase.AddEffectToTarget(units.transform.gameObject, stun.GetComponent<UnitEffectBase>());

            // When AddEffectToTarget returns null, a copy of the effect is placed on the target's
            // root and started by hand.
            if (propEffect == null)
            {

                GameObject gameObject = Instantiate(stun, units.transform.root);

                gameObject.transform.position = units.transform.position;

                gameObject.transform.rotation = Quaternion.LookRotation(units.data.mainRig.position);

                propEffect = gameObject.GetComponent<UnitEffectBase>();

                TeamHolder.AddTeamHolder(gameObject, transform.root.gameObject);

                propEffect.DoEffect();

            }
            propEffect.transform.rotation = Quaternion.LookRotation(units.data.mainRig.position);


            propEffect.Ping();

            Destroy(stun);
        }

        counts++;
        C = 0;
    }

    IEnumerator Space()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(0, 0, 1);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        Unit[] array = FindObjectsOfType<Unit>().Where(IsSpaceTarget).ToArray();
        if (array.Length == 0)
            yield break;

        Unit unit2 = array[0];
        // Keeps the candidate with the greatest distance, so the blink goes to the farthest enemy
        // in the filtered set.
        for (int i = 0; i < array.Length; i++)
        {
            if (Vector3.Distance(array[i].data.mainRig.transform.position, transform.position) > Vector3.Distance(unit2.data.mainRig.transform.position, transform.position))
            {
                unit2 = array[i];
            }
        }

        GameObject slash = Instantiate(((GameObject)SLMALoader.SDic["moves"]["Move_Shogun_Slash"]).GetComponentInChildren<ParticleSystem>().gameObject, SLMA.UPool.MyPool.Pooler.transform);
        slash.GetComponentInChildren<ParticleSystem>().startColor = new Color(0, 0, 1);

        Instantiate(slash, this.unit.data.mainRig.position, this.unit.data.mainRig.rotation).GetComponentInChildren<ParticleSystem>().Play();

        BlinkEffect.Blink(unit.data, unit2.data.mainRig, null);

        counts++;
        C = 0;
    }

    IEnumerator Soul()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(1, 0.647059f, 0);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        Team team = unit.data.team;

        Unit[] array = FindObjectsOfType<Unit>().Where(other => Vector3.Distance(other.data.mainRig.transform.position, transform.position) <= 8f && other.Team != team).ToArray();
        foreach (Unit units in array)
        {
            UnitBlueprint unitBlueprint = Instantiate(units.unitBlueprint, SLMA.UPool.MyPool.Pooler.transform);
            // The copy has a fifth of the blueprint health. It spawns on this unit's team at the
            // enemy's pose.
            unitBlueprint.health *= 0.2f;

            Renderer[] renderers = unitBlueprint.Spawn(units.data.mainRig.position, units.data.mainRig.rotation, team, 1f)[0].GetComponentsInChildren<Renderer>();
            Debug.Log("Gods");

            for (int i = 0; i < renderers.Length; i++)
            {
                foreach (Material material in renderers[i].materials)
                {
                    material.color = new Color(1, 0.647059f, 0);
                }
            }
        }

        counts++;
        C = 0;
    }

    IEnumerator Reality()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(1, 0, 0);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        {
            Unit[] array = FindObjectsOfType<Unit>().Where(IsRealityTarget).ToArray();
            foreach (Unit units in array)
            {
                foreach (Rigidbody rigidbody in units.data.allRigs.AllRigs)
                {
                    // Each rig gets its own factor from 1.1 to 3.1, so limbs grow unevenly.
                    // Factors multiply across casts: 2.0 then 1.5 leaves a rig at 3 times its
                    // size.
                    rigidbody.transform.localScale *= 1 + UnityEngine.Random.Range(0.1f, 2.1f);
                }

            }
        }

        counts++;
        C = 0;
    }

    IEnumerator Heart()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 2f;
        light.color = new Color(1, 1, 0);
        yield return new WaitForSeconds(1f);

        Destroy(light);

        Unit[] array = FindObjectsOfType<Unit>().Where(IsHeartTarget).ToArray();
        foreach (Unit unit in array)
        {

            {
                float health = unit.data.health;
                unit.dead = true;
                unit.data.Dead = true;
                unit.data.healthHandler.Die(true);
                unit.data.health = -1;
                if (unit.WeaponHandler.rightWeapon != null)
                {
                    unit.WeaponHandler.rightWeapon.transform.SetParent(null);
                }
                if (unit.WeaponHandler.leftWeapon != null)
                {
                    unit.WeaponHandler.leftWeapon.transform.SetParent(null);
                }

                UnitBlueprint unitBlueprint = Instantiate(unit.unitBlueprint);
                unitBlueprint.Entity.Name = "`";
                unitBlueprint.Mount = null;
                SLMA.s.SetField(unitBlueprint, "Riders", new UnitBlueprint[0]);
                unitBlueprint.MovementComponents = new List<IMovementComponent>
                {
                    default(KeepPreferredDistance)
                };
                unitBlueprint.TargetingComponent = default(EnemyLeastWeightTargeting);
                // The copy's blueprint health is three quarters of the original's.
                unitBlueprint.health = unit.unitBlueprint.health * 0.75f;
                unitBlueprint.holdinigWithTwoHands = unit.unitBlueprint.holdinigWithTwoHands;
                bool flag = unit.WeaponHandler != null && unit.WeaponHandler.rightWeapon != null;
                if (flag)
                {
                    unitBlueprint.RightWeapon = unit.unitBlueprint.RightWeapon;
                }
                bool flag2 = unit.WeaponHandler != null && unit.WeaponHandler.leftWeapon != null;
                if (flag2)
                {
                    unitBlueprint.LeftWeapon = unit.unitBlueprint.LeftWeapon;
                }
                // The copy spawns 1000 units above the original so it collides with nothing; its
                // rigs are then moved onto the original's rigs, pairing the two AllRigs arrays by
                // index. Clearing Mount and Riders keeps the copy from bringing rigs the original
                // lacks.
                GameObject gameObject = unitBlueprint.Spawn(unit.data.mainRig.position + Vector3.up * 1000f, unit.data.mainRig.rotation, unit.Team == Team.Blue ? Team.Red : Team.Blue, 1f)[0];
                Unit component = gameObject.GetComponent<Unit>();
                Rigidbody[] allRigs = unit.data.allRigs.AllRigs;
                Rigidbody[] allRigs2 = component.data.allRigs.AllRigs;

                Rigidbody[] componentsInChildren = this.unit.GetComponentsInChildren<Rigidbody>();
                gameObject.transform.localScale = unit.transform.localScale;
                // The loop runs over the copy's rigs, so the original must have at least as many;
                // position, rotation, scale and velocity all carry over, so the body continues
                // mid-motion.
                for (int i = 0; i < allRigs2.Length; i++)
                {
                    allRigs2[i].transform.localScale = allRigs[i].transform.localScale;
                    allRigs2[i].transform.position = allRigs[i].transform.position;
                    allRigs2[i].transform.rotation = allRigs[i].transform.rotation;
                    allRigs2[i].velocity = allRigs[i].velocity;
                }
                component.data.fallTime = 0.3f;
                component.data.health = health;

                component.gameObject.AddComponent<Heart>();

                Destroy(unit.gameObject);
            }



        }

        counts++;
        C = 0;
    }

    IEnumerator Snap()
    {
        Light light = gameObject.AddComponent<Light>();
        light.range *= 9f;
        // Colour components above 1 make the light brighter than plain white.
        light.color = new Color(2, 2, 2);
        yield return new WaitForSeconds(2f);

        Destroy(light);

        {
            int l = 0;
            foreach (Unit units in FindObjectsOfType<Unit>().Where(IsSnapTarget).ToArray())
            {
                // l flips between 0 and 1, so only the 1st, 3rd, 5th... enemy in the array dies.
                // For example, 5 enemies lose 3.
                if(l== 0)
                {
                    units.dead = true;
                    units.data.Dead = true;
                    units.data.healthHandler.Die(true);
                    units.data.health = -1;

                    GameObject gameObject = Instantiate(((GameObject)SLMALoader.SDic["moves"]["Move_Shogun_Slash"]).GetComponentInChildren<ParticleSystem>().gameObject, SLMA.UPool.MyPool.Pooler.transform);

                    gameObject.GetComponentInChildren<ParticleSystem>().startColor = new Color(0, 0, 0);
                    gameObject.GetComponentInChildren<ParticleSystem>().startSpeed *= 0.2f;



                    GameObject gameObject1 = Instantiate(gameObject, units.data.mainRig.position, units.data.mainRig.rotation);
                    gameObject1.GetComponentInChildren<ParticleSystem>().Play();
                    Destroy(units.gameObject);

                    l++;
                }
                else
                {
                    l = 0;

                }

            }
        }

        counts++;
        C = 0;
    }

    /// <summary>
    /// Power filters: enemy team and not dead, within a radius of this object's transform. The
    /// radius is 8 here, 7 for Reality and 5 for Heart.
    /// </summary>
    bool IsTimeTarget(Unit units)
    {
        return Vector3.Distance(units.data.mainRig.transform.position, transform.position) <= 8f && unit.Team != units.Team && !units.dead;
    }

    bool IsSpaceTarget(Unit units)
    {
        return Vector3.Distance(units.data.hip.transform.position, transform.position) <= 30f && unit.Team != units.Team && !units.data.Dead;
    }
    bool IsRealityTarget(Unit units)
    {
        return Vector3.Distance(units.data.mainRig.transform.position, transform.position) <= 7f && unit.Team != units.Team && !units.dead;
    }
    bool IsHeartTarget(Unit units)
    {
        return Vector3.Distance(units.data.mainRig.transform.position, transform.position) <= 5f && unit.Team != units.Team && !units.dead;
    }
    bool IsSnapTarget(Unit units)
    {
        // A radius this large reaches every enemy on the field.
        return Vector3.Distance(units.data.mainRig.transform.position, transform.position) <= 1000000000f && unit.Team != units.Team && !units.dead;
    }
}
