// Stand-in for what Unity draws, animates and plays: nothing is drawn or heard. Cameras, lights, renderers,
// meshes, particles and audio keep what they are given; textures encode blank PNGs; every animation clip is a
// blank placeholder of one length, whose end can send a function the host tied to it (Engine.TieClip).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool hdr = true;
        public float fieldOfView = 60;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// The first active object tagged MainCamera gives its Camera even when that camera is
        /// disabled, whereas Unity's Camera.main returns only an enabled camera.
        /// </summary>
        public static Camera main { get { GameObject g = GameObject.FindGameObjectWithTag("MainCamera"); return g == null ? null : g.GetComponent<Camera>(); } }
        public void Render() { }
        /// <summary>The ground (y = 0) seen straight from above: the screen's height spans the camera's view at
        /// its height, centred under the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            // The camera's rotation and the input's z are ignored, and a camera below height 1 is
            // treated as at height 1; in Unity, z is the distance in front of the camera and the
            // result follows its view.
            float perPixel = 2 * Math.Max(c.y, 1) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) / Screen.height;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * perPixel, 0, c.z + (position.y - Screen.height / 2f) * perPixel);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float range = 10;
    }

    public class Material : Object { public Color color = Color.white; }

    public class Renderer : Component
    {
        Material m;
        public Material material { get { return m ?? (m = new Material()); } set { m = value; } }
    }

    public class LineRenderer : Renderer
    {
        public float startWidth, endWidth;
        public Vector3[] positions = new Vector3[0];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Both arrays stay null until set or cleared, whereas a new Unity mesh returns empty
        /// arrays.
        /// </summary>
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component { public Mesh mesh { get; set; } }
    public class Projector : Behaviour { public float fieldOfView = 60; }
    public class TextMesh : Component { public string text { get; set; } }
    public class Font : Object { }

    public class ParticleSystem : Component
    {
        internal bool emitting = true;
        internal MinMaxCurve rate = new MinMaxCurve(10);
        internal float radius = 1;
        internal MinMaxGradient gradient;
        public float startSize = 1;
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        /// <summary>The modules are views of their system: copies write through, a default one throws.</summary>
        public struct EmissionModule
        {
            ParticleSystem p;
            internal EmissionModule(ParticleSystem p) { this.p = p; }
            public bool enabled { get { return p.emitting; } set { p.emitting = value; } }
            public MinMaxCurve rate { get { return p.rate; } set { p.rate = value; } }
        }
        public struct ShapeModule
        {
            ParticleSystem p;
            internal ShapeModule(ParticleSystem p) { this.p = p; }
            public float radius { get { return p.radius; } set { p.radius = value; } }
        }
        public struct ColorOverLifetimeModule
        {
            ParticleSystem p;
            internal ColorOverLifetimeModule(ParticleSystem p) { this.p = p; }
            public MinMaxGradient color { get { return p.gradient; } set { p.gradient = value; } }
        }
        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
        }
        public struct MinMaxGradient
        {
            public Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
    }
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    public enum TextureFormat { RGB24 = 3 }

    public class RenderTexture : Object
    {
        public int width, height;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Object
    {
        public int width, height;
        byte[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height;
            pixels = new byte[width * height * 3];
        }
        /// <summary>Nothing was drawn, so the pixels stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public byte[] EncodeToPNG()
        {
            MemoryStream s = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, s);
            return s.ToArray();
        }
    }

    public class AnimationClip : Object { public float length { get; internal set; } }
    public struct AnimatorClipInfo { public AnimationClip clip { get; internal set; } }

    public class Animator : Behaviour
    {
        /// <summary>The one length of every placeholder clip, in seconds.</summary>
        public const float ClipLength = 0.5f;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); Play(name); }
        /// <summary>
        /// The value is only stored and starts no transition, unlike Unity's state machine.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
        /// <summary>
        /// The layer index is ignored; each call gives one fresh placeholder clip.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new[] { new AnimatorClipInfo { clip = new AnimationClip { length = ClipLength } } }; }
        internal override void Enabled() { Play(""); }

        void Play(string trigger)
        {
            Dictionary<string, string> events;
            if (!Engine.clipEvents.TryGetValue(this, out events) || !events.ContainsKey(trigger) || !gameObject.activeInHierarchy) return;
            Engine.StartRoutine(this, ClipEnd(events[trigger]));
        }
        IEnumerator ClipEnd(string function)
        {
            yield return new WaitForSeconds(ClipLength);
            Engine.SendMessage(gameObject, function);
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool mute;
    }
}
