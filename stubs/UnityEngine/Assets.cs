// Unity エンジンの代役: 素材 (AudioClip, Texture2D, Sprite, TextAsset)、その部品、PlayerPrefs、Resources。
// 音も絵も出さない。素材は名前と中身を持つだけの物で、Resources はフォルダーのファイルを読む。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        private float startTime = -1;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        // 止めるか、ループでない音が長さの分だけ鳴り終わるまで鳴っている
        public bool isPlaying { get { return startTime >= 0 && clip != null && (loop || Time.time - startTime < clip.length); } }
        public void Play() { startTime = Time.time; }
        public void Stop() { startTime = -1; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private byte[] raw = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // RGBA 32 ビット、1 画素 4 バイト
        public void LoadRawTextureData(byte[] data) { raw = data; }
        public byte[] GetRawTextureData() { return raw; }
        /// <summary>
        /// Does nothing in this stub; in Unity, Apply uploads the pixel data to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class TextAsset : Object
    {
        public string text { get; set; }
        public byte[] bytes { get; set; }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// currentState exists only in this stub, since Unity's Animator has no such property; Play
        /// and CrossFade set it at once, with no transition.
        /// </summary>
        public string currentState { get; private set; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
        public void Play(string stateName) { currentState = stateName; }
        public void CrossFade(string stateName, float transitionDuration) { currentState = stateName; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    // UNITY_PLAYERPREFS に JSON ファイルのパスがあればそこへ保存する (無ければメモリーだけ)
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null) return values;
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                values = !string.IsNullOrEmpty(path) && File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                    : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// Writes only when Save is called; Unity also writes preferences when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            if (!string.IsNullOrEmpty(path)) File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }

        // 保存先を読み直す (テストとホスト用)
        public static void Reload() { values = null; }
    }

    // Resources フォルダー (UNITY_RESOURCES、無ければゲームのアセンブリの隣) のファイルと、ホストが登録したプレハブを返す
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static string Root
        {
            get { return Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) { go.isAsset = true; Engine.objects.Remove(go); }
            registered[path] = asset;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset)) return asset;
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            // When several files share the name, only the first in sorted order is tried, so a
            // type that only a later file has gives null; Unity's Load returns an asset of the
            // requested type.
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            return file == null ? null : FromFile(file, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path);
            IEnumerable<string> files = Directory.Exists(full) ? Directory.GetFiles(full).OrderBy(f => f) : new string[0];
            if (!Directory.Exists(full) && Directory.Exists(Path.GetDirectoryName(full)))
                files = Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*");
            return files.Select(f => FromFile(f, typeof(T))).OfType<T>().ToArray();
        }

        private static Object FromFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool image = ext == ".png" || ext == ".jpg" || ext == ".gif";
            bool sound = ext == ".wav" || ext == ".mp3" || ext == ".ogg";
            if (type == typeof(AudioClip) && sound) return new AudioClip { name = name, length = WavLength(file) };
            if (type == typeof(Texture2D) && image) return new Texture2D(0, 0) { name = name };
            if (type == typeof(Sprite) && image) return new Sprite { name = name, texture = new Texture2D(0, 0) { name = name } };
            if (type == typeof(TextAsset) && !image && !sound) return new TextAsset { name = name, text = File.ReadAllText(file), bytes = File.ReadAllBytes(file) };
            if (type == typeof(Object)) return FromFile(file, image ? typeof(Texture2D) : sound ? typeof(AudioClip) : typeof(TextAsset));
            return null;
        }

        // WAV なら長さ (秒) を見出しから読む。それ以外は 0
        private static float WavLength(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            if (b.Length < 44 || b[0] != 'R' || b[8] != 'W') return 0;
            int byteRate = BitConverter.ToInt32(b, 28);
            return byteRate > 0 ? (b.Length - 44) / (float)byteRate : 0;
        }
    }
}
