// Stand-in for UnityEngine's audio, particles, animator and rendering, and for UnityEngine.UI,
// UnityEngine.SceneManagement and TMPro. They hold state only: nothing is heard or drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object { }
    public class Material : Object { }
    public class Mesh : Object { }
    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>Every one shot played, in order.</summary>
        public List<AudioClip> played = new List<AudioClip>();

        public void Play() { isPlaying = true; }

        public void PlayOneShot(AudioClip oneShot) { played.Add(oneShot); }

        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;

        public void SetTrigger(string name) { lastTrigger = name; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Behaviour
    {
        private Material[] shared = new Material[1];

        /// <summary>A copy: it shows only once it is assigned back.</summary>
        public Material[] materials
        {
            get => (Material[])shared.Clone();
            set => shared = (Material[])value.Clone();
        }

        public Material material
        {
            get => shared[0];
            set => shared[0] = value;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The builders that the host registers, one a scene.</summary>
        public static List<Action> scenes = new List<Action>();

        /// <summary>Destroys every object and builds the scene anew; it is awoken on the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (GameObject o in Engine.objects.ToList())
                Object.Destroy(o);
            scenes[sceneBuildIndex]();
        }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component { }
}
