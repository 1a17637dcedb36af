// Stand-in for the Unity engine's AssetBundle. The engine's bundles can't be built here, so it reads
// this project's placeholder format: UTF-8 text, one asset a line, "Name: Type Type...". A single
// ScriptableObject type makes that asset; otherwise it is a GameObject with those components.
// Its assets are not in the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            foreach (var line in Encoding.UTF8.GetString(binary).Split('\n').Where(l => l.Contains(':')))
            {
                var name = line.Substring(0, line.IndexOf(':')).Trim();
                var types = line.Substring(line.IndexOf(':') + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(FindType).ToList();
                if (types.Count == 1 && typeof(ScriptableObject).IsAssignableFrom(types[0]))
                {
                    var asset = (Object)Activator.CreateInstance(types[0], true);
                    asset.name = name;
                    bundle.assets.Add(asset);
                    continue;
                }
                var g = new GameObject(name, true);
                types.ForEach(t => g.AddComponent(t));
                bundle.assets.Add(g);
            }
            return bundle;
        }

        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();

        static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf)
            .First(t => t.Name == name && typeof(Object).IsAssignableFrom(t));

        static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
