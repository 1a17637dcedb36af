/*
 * Registers custom content from an embedded asset bundle into the game's content database at
 * startup. Main.Awake applies Harmony patches and then calls UManager.Init, and that first use of
 * UManager runs its static constructor, which loads the bundles. Init reaches private fields of
 * the content database by reflection, appends maps, then gives each bundle GameObject a fresh
 * DatabaseID and files it both under its kind and in the asset loader's non-streamable table.
 * Last, it builds two moves through the pool from SDic entries, then retags, recolors and
 * strengthens them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using BepInEx;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using Thanos.Resources;

namespace Thanos
{
    // Not a plug-in of its own: the Loader adds it, so it starts once.
    public class Main : MonoBehaviour
    {
        public LandfallUnitDatabase db;
        public void Awake()
        {
            // PatchAll applies the Harmony patch classes of this assembly; it runs before Init, so
            // any patches are in place while content is registered.
            new Harmony("ss").PatchAll();
            UManager.Init(LandfallUnitDatabase.GetDatabase());
        }
    }

    public static class UManager
    {
        public static AssetBundle ThanosBundle;
        public static AssetBundle MapsBundle;

        /// <summary>
        /// Runs on the first access to UManager, here the Init call from Main.Awake, so both
        /// bundles are loaded from embedded byte arrays before Init uses them.
        /// </summary>
        static UManager()
        {
            ThanosBundle = AssetBundle.LoadFromMemory(Thanos.Resources.Resources.Thanos);
            MapsBundle = AssetBundle.LoadFromMemory(Thanos.Resources.Resources.ThanosMaps);
        }

        public static void Init(LandfallUnitDatabase db)
        {
            // Reads the loader's private asset table; entries are added to this dictionary below
            // and it is stored back at the end of the GameObject loop.
            Dictionary<DatabaseID, UnityEngine.Object> dic_assets = (Dictionary<DatabaseID, UnityEngine.Object>)typeof(DM.AssetLoader).GetField("m_nonStreamableAssets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DM.ContentDatabase.Instance().AssetLoader);
            DM.ContentDatabase contentDatabase = DM.ContentDatabase.Instance();
            //地图列表
            List<MapAsset> mapList = ((MapAsset[])typeof(DM.LandfallContentDatabase).GetField("m_orderedMapAssets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(contentDatabase.LandfallContentDatabase)).ToList();
            //地图字典
            Dictionary<DatabaseID, int> mapIndexLookup = (Dictionary<DatabaseID, int>)typeof(DM.LandfallContentDatabase).GetField("m_mapAssetIndexLookup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(contentDatabase.LandfallContentDatabase);
            //地图添加
            foreach (var i in ThanosBundle.LoadAllAssets<MapAsset>())
            {
                mapList.Add(i);
                // The lookup index is the map's position in the grown list: with 10 existing maps,
                // the first new one gets index 10. A GUID already present makes Add throw and
                // stops the rest of Init.
                mapIndexLookup.Add(i.Entity.GUID, mapList.Count - 1);
                Debug.LogError(i.Entity.Name);
            }
            //修改地图字典
            typeof(DM.LandfallContentDatabase).GetField("m_orderedMapAssets", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(contentDatabase.LandfallContentDatabase, mapList.ToArray());
            // The array is rebuilt from mapList because ToList worked on a separate list; the
            // lookup dictionary is stored back alongside it.
            typeof(DM.LandfallContentDatabase).GetField("m_mapAssetIndexLookup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(contentDatabase.LandfallContentDatabase, mapIndexLookup);
            DM.LandfallContentDatabase landfallContentDatabase = contentDatabase.LandfallContentDatabase;
            // One counter feeds every kind, so all IDs here share the first part -8 and differ in
            // the second: a unit, a weapon, then another unit get 0, 1 and 2. All of them also go
            // into the single asset table, where a repeated ID would make Add throw.
            int nextId = 0;
            foreach (var i in ThanosBundle.LoadAllAssets<GameObject>())
            {
                if (i != null)
                {
                    GameObjectSet(i);
                    // Kinds are tested in order and only the first match counts, so an object with
                    // both Unit and WeaponItem is filed as a unit only; objects matching none stay
                    // unregistered.
                    if (i.GetComponent<Unit>())
                    {
                        Dictionary<DatabaseID, GameObject> dic_unit = (Dictionary<DatabaseID, GameObject>)typeof(DM.LandfallContentDatabase).GetField("m_unitBases", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(landfallContentDatabase);
                        // The bundle's own GUID is overwritten before storing, so the asset table
                        // and the unit dictionary use the same key.
                        i.GetComponent<Unit>().Entity.GUID = new DatabaseID(-8, nextId);
                        dic_assets.Add(i.GetComponent<Unit>().Entity.GUID, i);
                        nextId++;
                        dic_unit.Add(i.GetComponent<Unit>().Entity.GUID, i);
                        typeof(DM.LandfallContentDatabase).GetField("m_unitBases", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(landfallContentDatabase, dic_unit);
                    }
                    else if (i.GetComponent<WeaponItem>())
                    {
                        i.GetComponent<WeaponItem>().Entity.GUID = new DatabaseID(-8, nextId);
                        nextId++;
                        dic_assets.Add(i.GetComponent<WeaponItem>().Entity.GUID, i);
                        // Only the weapon with exactly this name gets extra setup: its spawned
                        // object becomes the pool copy of an SDic projectile, recolored, with the
                        // hit explosion's damage multiplied by 200 (10 becomes 2000), plus an
                        // InfinityGauntlet component.
                        if (i.name == "无限手套攻击")
                        {
                            i.GetComponent<RangeWeapon>().ObjectToSpawn = SLMA.UPool.MyPool.AddObject("ThanosBeam", (GameObject)SLMALoader.SDic["projectiles"]["P_FocusBeam"], true, HideFlags.DontSave, null, 16511);
                            i.GetComponent<RangeWeapon>().ObjectToSpawn.GetComponentInChildren<LineRenderer>().SetColors(new Color(1.2f, 0, 1.2f), new Color(1.2f, 0, 1.2f));
                            i.GetComponent<RangeWeapon>().ObjectToSpawn.GetComponentInChildren<TeslaCannon>().hitEffect.GetComponentInChildren<Explosion>().damage *= 200;
                            i.AddComponent<InfinityGauntlet>();
                        }
                        Dictionary<DatabaseID, GameObject> dic_weapon = (Dictionary<DatabaseID, GameObject>)typeof(DM.LandfallContentDatabase).GetField("m_weapons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(landfallContentDatabase);
                        dic_weapon.Add(i.GetComponent<WeaponItem>().Entity.GUID, i);
                        typeof(DM.LandfallContentDatabase).GetField("m_weapons", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(landfallContentDatabase, dic_weapon);
                    }
                    else if (i.GetComponent<ProjectileEntity>())
                    {
                        i.GetComponent<ProjectileEntity>().Entity.GUID = new DatabaseID(-8, nextId);
                        nextId++;
                        dic_assets.Add(i.GetComponent<ProjectileEntity>().Entity.GUID, i);
                        Dictionary<DatabaseID, GameObject> dic_proj = (Dictionary<DatabaseID, GameObject>)typeof(DM.LandfallContentDatabase).GetField("m_projectiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(landfallContentDatabase);
                        dic_proj.Add(i.GetComponent<ProjectileEntity>().Entity.GUID, i);
                        typeof(DM.LandfallContentDatabase).GetField("m_projectiles", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(landfallContentDatabase, dic_proj);
                    }
                    else if (i.GetComponent<SpecialAbility>())
                    {
                        i.GetComponent<SpecialAbility>().Entity.GUID = new DatabaseID(-8, nextId);
                        nextId++;
                        dic_assets.Add(i.GetComponent<SpecialAbility>().Entity.GUID, i);
                        var dic_Move = (Dictionary<DatabaseID, GameObject>)typeof(DM.LandfallContentDatabase).GetField("m_combatMoves", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(landfallContentDatabase);
                        dic_Move.Add(i.GetComponent<SpecialAbility>().Entity.GUID, i);
                        typeof(DM.LandfallContentDatabase).GetField("m_combatMoves", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(landfallContentDatabase, dic_Move);
                    }
                    else if (i.GetComponent<PropItem>())
                    {
                        i.GetComponent<PropItem>().Entity.GUID = new DatabaseID(-8, nextId);
                        nextId++;
                        dic_assets.Add(i.GetComponent<PropItem>().Entity.GUID, i);
                        Dictionary<DatabaseID, GameObject> dic_Prop = (Dictionary<DatabaseID, GameObject>)typeof(DM.LandfallContentDatabase).GetField("m_characterProps", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(landfallContentDatabase);
                        dic_Prop.Add(i.GetComponent<PropItem>().Entity.GUID, i);
                        typeof(DM.LandfallContentDatabase).GetField("m_characterProps", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(landfallContentDatabase, dic_Prop);
                    }
                }
            }
            // Stores the asset table, now holding every ID registered above, back on the loader.
            typeof(DM.AssetLoader).GetField("m_nonStreamableAssets", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DM.ContentDatabase.Instance().AssetLoader, dic_assets);


            // One tag instance serves both moves below; each move's tags are cleared first, so it
            // ends up carrying only this tag.
            CharacterItem.Tag replaceTag = new CharacterItem.Tag() { value = "Thanos" };

            // Built from an SDic move entry; only the first SpecialAbility found in its hierarchy
            // is retagged.
            var PowerPunch = SLMA.UPool.MyPool.AddObject("PowerPunch", (GameObject)SLMALoader.SDic["moves"]["Superboxer_DodgPunch"], true, HideFlags.DontSave, null, 123);
            PowerPunch.GetComponentInChildren<SpecialAbility>().tags.Clear();
            PowerPunch.GetComponentInChildren<SpecialAbility>().tags.Add(replaceTag);
            foreach (var i in PowerPunch.GetComponentsInChildren<ParticleSystemRenderer>())
            {
                // Reading Renderer.materials gives the renderer its own material instances, so the
                // color change does not reach materials shared with other objects.
                foreach (var j in i.materials)
                    j.color = new Color(2, 0, 2);
            }

            var MeteoritesStrike = SLMA.UPool.MyPool.AddObject("MeteoritesStrike", (GameObject)SLMALoader.SDic["moves"]["Move_Cannon_Barrage"], true, HideFlags.DontSave, null, 1234);
            MeteoritesStrike.GetComponentInChildren<SpecialAbility>().tags.Clear();
            MeteoritesStrike.GetComponentInChildren<SpecialAbility>().tags.Add(replaceTag);
            // Scales the spawn count inherited from the source move: 5 becomes 60.
            MeteoritesStrike.GetComponentInChildren<SpawnObject>().numberToSpawn *= 12;
            foreach (var i in MeteoritesStrike.GetComponentsInChildren<Renderer>())
            {
                foreach (var j in i.materials)
                    j.color = new Color(3, 0, 0);
            }
            // Expects the first ConditionalEvent to hold at least one event; within it, only
            // SpawnedRounded conditions get value and counter set to 45, and other condition types
            // stay unchanged.
            foreach (var i in MeteoritesStrike.GetComponentInChildren<ConditionalEvent>().events[0].conditions)
            {
                if (i.conditionType == EventCondition.ConditionType.SpawnedRounded)
                {
                    i.value = 45;
                    i.counter = 45;
                }
            }
        }
        public static void GameObjectSet(GameObject gameObject)
        {
        }
    }
}
