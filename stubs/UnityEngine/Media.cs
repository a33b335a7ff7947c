// Stand-in for the Unity engine: not Unity's code, a plain headless replacement that lets the
// game's scripts run. Nothing is drawn or heard: renderers, materials, texts, lines, particles,
// textures and movies keep their state; animations keep time and send their events; audio keeps
// the samples of its clips, loaded from PCM WAV files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { Texture texture; return m_textures.TryGetValue("_MainTex", out texture) ? texture : null; }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string propertyName, Color value) { m_colors[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { m_textures[propertyName] = value; }

        public Color GetColor(string propertyName)
        {
            Color value;
            return m_colors.TryGetValue(propertyName, out value) ? value : new Color(0, 0, 0, 0);
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return m_floats.TryGetValue(propertyName, out value) ? value : 0;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private bool m_enabled = true;
        private Material m_material;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// The renderer's own material, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_material == null)
                    m_material = new Material();
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] m_positions = new Vector3[2];
        [SerializeField]
        private float m_startWidth = 1, m_endWidth = 1;
        [SerializeField]
        private Color m_startColor = new Color(1, 1, 1), m_endColor = new Color(1, 1, 1);

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_positions[index] = position;
        }

        public void SetWidth(float start, float end) { m_startWidth = start; m_endWidth = end; }
        public void SetColors(Color start, Color end) { m_startColor = start; m_endColor = end; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1);
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal List<AnimationEvent> m_events = new List<AnimationEvent>();

        /// <summary>
        /// Seconds; settable in the stand-in, which has no curves to measure.
        /// </summary>
        public float length { get; set; }

        public void AddEvent(AnimationEvent animationEvent)
        {
            int i = 0;
            while (i < m_events.Count && m_events[i].time <= animationEvent.time)
                i++;
            m_events.Insert(i, animationEvent);
        }
    }

    /// <summary>
    /// Plays one clip at a time, once; passing an event's time sends its function to the object's
    /// scripts.
    /// </summary>
    public class Animation : Behaviour
    {
        [SerializeField]
        private List<AnimationClip> m_clips = new List<AnimationClip>();
        private AnimationClip m_playing;
        private float m_time;
        private int m_nextEvent;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            m_clips.Add(clip);
        }

        public AnimationClip GetClip(string name)
        {
            return m_clips.Find(clip => clip.name == name);
        }

        public bool Play(string animation)
        {
            AnimationClip clip = GetClip(animation);
            if (clip == null)
                return false;

            m_playing = clip;
            m_time = 0;
            m_nextEvent = 0;
            return true;
        }

        /// <summary>
        /// This switches to the clip at once, unlike Unity, which fades the clip in over time while
        /// fading the other animations out.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// This also replaces the playing clip, unlike Unity, which blends the clip's weight in
        /// next to the animations already playing.
        /// </summary>
        public void Blend(string animation) { Play(animation); }
        public void Stop() { m_playing = null; }

        public bool IsPlaying(string name)
        {
            return m_playing != null && m_playing.name == name;
        }

        internal void Advance(float deltaTime)
        {
            AnimationClip clip = m_playing;
            if (clip == null)
                return;

            m_time += deltaTime;
            while (m_playing == clip && m_nextEvent < clip.m_events.Count && clip.m_events[m_nextEvent].time <= m_time)
            {
                string function = clip.m_events[m_nextEvent++].functionName;
                foreach (Component component in gameObject.m_components.ToArray())
                {
                    if (component is MonoBehaviour)
                        Scene.Send((MonoBehaviour)component, function);
                }
            }
            if (m_playing == clip && m_time >= clip.length)
                m_playing = null;
        }
    }

    public class AudioClip : Object
    {
        internal float[] m_data = new float[0];
        internal int m_channels = 1;
        internal int m_frequency = 44100;

        /// <summary>
        /// The length in samples of one channel.
        /// </summary>
        public int samples
        {
            get { return m_data.Length / m_channels; }
        }

        public bool isReadyToPlay
        {
            // The stub always gives true here, unlike Unity, where a clip loaded through WWW can
            // give false until its data is ready.
            get { return true; }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        private float m_playStart = -1;

        internal bool isPlaying
        {
            get { return m_playStart >= 0 && clip != null && (Time.time - m_playStart) * clip.m_frequency < clip.samples; }
        }

        public void Play()
        {
            m_playStart = Time.time;
        }

        /// <summary>
        /// Nothing is heard in the stand-in.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        /// <summary>
        /// The channel's last samples before the play position of the playing clip; 0 where nothing
        /// plays.
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            bool playing = isPlaying;
            int position = playing ? (int)((Time.time - m_playStart) * clip.m_frequency) : 0;
            for (int i = 0; i < samples.Length; i++)
            {
                int index = position - samples.Length + i;
                samples[i] = playing && index >= 0 ? clip.m_data[index * clip.m_channels + channel] : 0;
            }
        }
    }

    /// <summary>
    /// Reads a local file, given as a plain path or a file:// address.
    /// </summary>
    public class WWW
    {
        private byte[] m_bytes;

        /// <summary>
        /// The stub reads the whole file at once in the constructor, unlike Unity's WWW, which
        /// downloads asynchronously.
        /// </summary>
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (File.Exists(path))
                m_bytes = File.ReadAllBytes(path);
        }

        /// <summary>
        /// The file as a clip when it is an 8 or 16 bit PCM WAV file, else null.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            // The stub ignores threeD and stream, unlike Unity, which uses them to make the clip
            // 3D and to stream it.
            if (m_bytes == null || m_bytes.Length < 12 || System.Text.Encoding.ASCII.GetString(m_bytes, 0, 4) != "RIFF")
                return null;

            int channels = 0, frequency = 0, bits = 0;
            for (int at = 12; at + 8 <= m_bytes.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(m_bytes, at, 4);
                int size = BitConverter.ToInt32(m_bytes, at + 4);
                int body = at + 8;
                if (id == "fmt " && BitConverter.ToInt16(m_bytes, body) == 1)
                {
                    channels = BitConverter.ToInt16(m_bytes, body + 2);
                    frequency = BitConverter.ToInt32(m_bytes, body + 4);
                    bits = BitConverter.ToInt16(m_bytes, body + 14);
                }
                else if (id == "data" && channels > 0 && (bits == 8 || bits == 16))
                {
                    int count = Math.Min(size, m_bytes.Length - body) / (bits / 8);
                    AudioClip clip = new AudioClip();
                    clip.m_channels = channels;
                    clip.m_frequency = frequency;
                    clip.m_data = new float[count];
                    for (int i = 0; i < count; i++)
                        clip.m_data[i] = bits == 8 ? (m_bytes[body + i] - 128) / 128f : BitConverter.ToInt16(m_bytes, body + 2 * i) / 32768f;
                    return clip;
                }
                at = body + size + (size & 1);
            }
            return null;
        }
    }
}
