// Stand-in for SLMA, the plug-in maker's own modding library (not served anywhere): a small working
// replacement of the members that the plug-in calls: fields set by name, the object pool, and the
// game's prefabs by kind and name.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landfall.TABS;
using UnityEngine;

namespace SLMA
{
    public static class s
    {
        public static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public class UPool
    {
        public static UPool MyPool { get; } = new UPool();

        /// <summary>Holds the pooled copies. It is an asset, so they neither run nor are found in the world.</summary>
        public GameObject Pooler { get; } = new GameObject("Pooler", true);

        /// <summary>Keeps a copy of original, named name, under the pooler.</summary>
        public GameObject AddObject(string name, GameObject original, bool keep, HideFlags flags, Object icon, int id)
        {
            var copy = Object.Instantiate(original, Pooler.transform);
            copy.name = name;
            copy.hideFlags = flags;
            return copy;
        }
    }
}

public static class SLMALoader
{
    /// <summary>The game's prefabs by kind (effects, moves, projectiles) and name.</summary>
    public static readonly Dictionary<string, Dictionary<string, object>> SDic = DM.ContentDatabase.Instance().AssetLoader.Assets.OfType<GameObject>()
        .GroupBy(g => g.GetComponent<UnitEffectBase>() ? "effects" : g.GetComponent<SpecialAbility>() ? "moves" : g.GetComponent<ProjectileEntity>() ? "projectiles" : "other")
        .ToDictionary(k => k.Key, k => k.ToDictionary(g => g.name, g => (object)g));
}
