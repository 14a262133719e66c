// Stand-in for the Unity engine's components that the game sets or plays: Camera, renderers and Material,
// Rigidbody, AudioSource, ParticleSystem and CanvasGroup. Nothing is drawn or heard; each keeps the state
// the game gives it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5;
        public bool orthographic;
        /// <summary>
        /// Finds the camera by type alone, with no tag check. Unity's Camera.main returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic ? orthographicSize : position.z * Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            var local = new Vector3((position.x / pixelWidth * 2 - 1) * halfWidth, (position.y / pixelHeight * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1);
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
        bool instanced;

        public Material material
        {
            get
            {
                if (!instanced) sharedMaterial = new Material(sharedMaterial);
                instanced = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Changes velocity at once and ignores mass, and nothing here moves the transform by
        /// velocity. Unity applies the force at the next physics step, scales it by mass and moves
        /// the body.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public int playCount;
        public void Play() => playCount++;
    }

    public class ParticleSystem : Behaviour
    {
        public int maxParticles = 10, particleCount;
        public bool isPlaying;

        void OnEnable() => Play();

        /// <summary>
        /// Sets particleCount straight to maxParticles, and it stays there until Clear. Unity emits
        /// particles over time and lets them die.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            particleCount = maxParticles;
        }

        public void Clear() => particleCount = 0;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}
