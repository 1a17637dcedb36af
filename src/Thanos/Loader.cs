/*
 * Plugin entry point that spawns a persistent GameObject carrying Main, which survives scene
 * changes.
 */
using BepInEx;
using UnityEngine;
namespace Thanos
{
    [BepInPlugin("SLMA.MieBa", "MieBa", "1.0.0")]
    class Loader : BaseUnityPlugin
    {
        public void Awake()
        {
            GameObject g = new GameObject("Thanos");
            g.AddComponent<Main>();
            DontDestroyOnLoad(g);
        }
    }
}
