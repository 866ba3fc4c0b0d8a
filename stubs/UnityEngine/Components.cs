// Stand-in for the Unity engine, made for this project: renderers, animator, audio, particles, canvas, scenes.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Experimental.Director;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;
        private bool _instanced;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        // Как в Unity: первое чтение material даёт собственную копию "<имя> (Instance)"
        public Material material
        {
            get
            {
                if (_material != null && !_instanced)
                {
                    _material = new Material(_material) { name = _material.name + " (Instance)" };
                    _instanced = true;
                }
                return _material;
            }
            set { _material = value; _instanced = false; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    // Аниматор помнит, какое состояние играет; кадров он не считает
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public string state { get; private set; }
        public void Play(string stateName) { state = stateName; }
        public void Play(AnimationClipPlayable playable) { state = playable.clip.name; }
        public void Rebind() { state = null; }
    }

    public class AudioSource : Behaviour
    {
        private bool _paused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play() { time = 0f; _paused = false; isPlaying = clip != null; }
        public void Stop() { time = 0f; _paused = false; isPlaying = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; _paused = true; } }
        public void UnPause() { if (_paused) { isPlaying = true; _paused = false; } }

        internal void Tick(float dt)
        {
            if (!isPlaying) return;
            time += dt;
            if (time < clip.length) return;
            if (loop && clip.length > 0) time %= clip.length;
            else Stop();
        }
    }

    public class ParticleSystem : Component
    {
        private Particle[] _particles = new Particle[0];
        public int maxParticles { get; set; } = 1000;
        public Color startColor { get; set; } = Color.white;
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, _particles.Length);
            Array.Copy(_particles, particles, count);
            return count;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            _particles = new Particle[size];
            Array.Copy(particles, _particles, size);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float size { get; set; }
            public Color color { get; set; }
        }

        public struct Burst
        {
            public float time;
            public short minCount, maxCount;
        }

        // Вспышка в нулевой момент сразу создаёт свои частицы
        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            /// <summary>
            /// Bursts become particles at once here, using maxCount and ignoring time and minCount.
            /// In Unity, each burst fires at its time during playback with a random count between
            /// minCount and maxCount.
            /// </summary>
            public void SetBursts(Burst[] bursts, int size)
            {
                int count = 0;
                for (int i = 0; i < size; i++) count += bursts[i].maxCount;
                var particles = new Particle[Math.Min(count, system.maxParticles)];
                for (int i = 0; i < particles.Length; i++) { particles[i].size = 1f; particles[i].color = system.startColor; }
                system.SetParticles(particles, particles.Length);
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name) { this.name = name; }
    }

    // Микшер: именованные группы и открытые параметры громкости
    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioMixer(string name, params string[] groupNames)
        {
            this.name = name;
            foreach (string group in groupNames) groups.Add(new AudioMixerGroup(group));
        }
        /// <summary>
        /// SetFloat here accepts any name and always returns true, and GetFloat returns false until
        /// that name is set. A Unity mixer knows only its exposed parameters and returns false for
        /// any other name.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup g in groups) if (g.name.StartsWith(subPath)) found.Add(g);
            return found.ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Сцена загружается в конце кадра
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex); }
    }
}

namespace UnityEngine.Experimental.Director
{
    public class AnimationClipPlayable
    {
        public AnimationClip clip { get; private set; }
        public float speed { get; set; } = 1f;
        public static AnimationClipPlayable Create(AnimationClip clip) { return new AnimationClipPlayable { clip = clip }; }
    }
}
