// Stand-in for the Unity engine's built-in components and assets that the plug-in touches:
// Rigidbody, Light, Renderer (with ParticleSystemRenderer and LineRenderer), Material, ParticleSystem.
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    }

    public class Light : Component
    {
        public float range = 10f;
        public Color color = new Color(1, 1, 1);
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        bool ownMaterials;

        /// <summary>The first read gives this renderer its own copies of its shared materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                    sharedMaterials = sharedMaterials.Select(m => Instantiate(m)).ToArray();
                ownMaterials = true;
                return sharedMaterials;
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = new Color(1, 1, 1);
        public float startSpeed = 5f;
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }
}
