/*
 * When the unit first takes damage, it is killed and replaced by a copy on the opposing team,
 * posed exactly like the old body. Start registers OnDamage with the unit's health handler, and
 * OnDamage runs Return as a coroutine. Return clones the blueprint, spawns the clone high above,
 * moves its rigs onto the old ones, and then destroys the old unit. The swapped flag limits this
 * to one swap.
 */
using BepInEx.Configuration;
using Landfall.Modding;
using Landfall.TABS;
using Landfall.TABS.AI.Components;
using Landfall.TABS.AI.Components.Modifiers;
using Landfall.TABS.AI.Components.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using TFBGames;
using Unity;
using UnityEngine;
using UnityEngineInternal;

public class Heart : MonoBehaviour
{
    Unit unit;
    /// <summary>
    /// Set after the first swap so later damage callbacks do nothing.
    /// </summary>
    bool swapped;
    void Start()
    {
        swapped = false;
        unit = transform.root.gameObject.GetComponent<Unit>();
        this.unit.data.healthHandler.AssignDamageAction(new Action(this.OnDamage));
        
    }
    void OnDamage()
    {
        StartCoroutine(Return());
    }
    IEnumerator Return()
    {

        // There is no yield before the end, so the whole swap runs at once inside StartCoroutine.
        if (!swapped)
        {
            float curhealth = unit.data.health;
            unit.dead = true;
            unit.data.Dead = true;
            unit.data.healthHandler.Die(true);
            // Detaching the weapons keeps them in the scene when the old unit's object is
            // destroyed below.
            if (unit.WeaponHandler.rightWeapon != null)
                unit.WeaponHandler.rightWeapon.transform.SetParent(null);
            if (unit.WeaponHandler.leftWeapon != null)
                unit.WeaponHandler.leftWeapon.transform.SetParent(null);


            UnitBlueprint new_unit = UnitBlueprint.Instantiate(unit.unitBlueprint);
            new_unit.Entity.Name = "`";
            new_unit.Mount = null;
            SLMA.s.SetField(new_unit, "Riders", new UnitBlueprint[0]);
            new_unit.MovementComponents = new List<IMovementComponent>
            {
                default(KeepPreferredDistance),
            };
            new_unit.TargetingComponent = default(EnemyLeastWeightTargeting);
            // For example, blueprint health 200 gives the clone 150, while its current health is
            // set from curhealth below.
            new_unit.health = unit.unitBlueprint.health * 0.75f;
            new_unit.holdinigWithTwoHands = unit.unitBlueprint.holdinigWithTwoHands;
            if (this.unit.WeaponHandler != null && this.unit.WeaponHandler.rightWeapon != null)
                new_unit.RightWeapon = this.unit.unitBlueprint.RightWeapon;
            if (this.unit.WeaponHandler != null && this.unit.WeaponHandler.leftWeapon != null)
                new_unit.LeftWeapon = this.unit.unitBlueprint.LeftWeapon;
            // The spawn goes 1000 units up, and its rigs are then moved into place. Red becomes
            // Blue, and any other team becomes Red.
            var spawnedObject = new_unit.Spawn(this.unit.data.mainRig.position + Vector3.up * 1000f, this.unit.data.mainRig.rotation, (this.unit.Team == Team.Red) ? Team.Blue : Team.Red)[0];
            var spawned = spawnedObject.GetComponent<Unit>();
            var oldRigs = this.unit.data.allRigs.AllRigs;
            var newRigs = spawned.data.allRigs.AllRigs;
            spawnedObject.transform.localScale = unit.transform.localScale;
            // Old rigs are indexed by the new rig count, so both lists must match in order.
            for (int i = 0; i < newRigs.Length; i++)
            {
                newRigs[i].transform.localScale = oldRigs[i].transform.localScale;
                newRigs[i].transform.position = oldRigs[i].transform.position;
                newRigs[i].transform.rotation = oldRigs[i].transform.rotation;
                newRigs[i].velocity = oldRigs[i].velocity;
            }
            spawned.data.fallTime = 0.3f;
            spawned.data.health = curhealth;
            Destroy(unit.gameObject);
            swapped = true;
        }

        yield break;
    }
}
