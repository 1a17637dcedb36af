// Stand-in for the BepInEx plug-in loader's API that the plug-in builds on.
using System;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }
}

namespace BepInEx.Bootstrap
{
    /// <summary>The loader's side, called by the host (example/, tests).</summary>
    public static class Chainloader
    {
        /// <summary>Adds every plug-in class (a BaseUnityPlugin with BepInPlugin) to one kept manager object.</summary>
        public static GameObject Load(System.Reflection.Assembly assembly)
        {
            var manager = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(manager);
            foreach (var type in assembly.GetTypes())
                if (type.IsSubclassOf(typeof(BaseUnityPlugin)) && type.IsDefined(typeof(BepInPlugin), false))
                    manager.AddComponent(type);
            return manager;
        }
    }
}
