// Stand-in for Unity's player services: camera, screen, touches, saved keys, resources, sprites and sound.
// The host (the example) sets the screen size, feeds the touches and registers the resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class Camera : Component
    {
        public static Camera main { get; internal set; }
        public float orthographicSize = 5;

        public Camera()
        {
            // Camera.main is the first Camera constructed since Engine.Clear, unlike Unity, which
            // returns the enabled camera tagged MainCamera.
            main ??= this;
        }

        // 正交相机：世界坐标 -> 屏幕像素
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Only the camera's position is used and its rotation is ignored, unlike Unity's full
            // view transform.
            var offset = position - transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((offset.x / (orthographicSize * aspect) + 1) * Screen.width / 2,
                (offset.y / orthographicSize + 1) * Screen.height / 2, offset.z);
        }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static int buttonDown = -1, buttonUp = -1;

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => button == buttonDown;
        public static bool GetMouseButtonUp(int button) => button == buttonUp;
    }

    // 键值存在工作目录的PlayerPrefs.txt，每行key=value
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unlike Unity, which keeps these values in platform storage such as the registry, this
        /// stub keeps them in a plain text file.
        /// </summary>
        const string file = "PlayerPrefs.txt";
        internal static Dictionary<string, string> keys;

        static Dictionary<string, string> Keys
        {
            get
            {
                if (keys == null)
                {
                    keys = new Dictionary<string, string>();
                    if (File.Exists(file))
                    {
                        foreach (var line in File.ReadAllLines(file))
                        {
                            var pair = line.Split('=', 2);
                            if (pair.Length == 2)
                            {
                                keys[pair[0]] = pair[1];
                            }
                        }
                    }
                }
                return keys;
            }
        }

        public static bool HasKey(string key) => Keys.ContainsKey(key);
        public static int GetInt(string key) => Keys.TryGetValue(key, out var value) && int.TryParse(value, out var i) ? i : 0;
        public static float GetFloat(string key) => Keys.TryGetValue(key, out var value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0;
        public static void SetInt(string key, int value) => Keys[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Keys[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Keys)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(file, lines);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // 宿主登记资源；登记的物体（预制体）离开场景
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject prefab)
            {
                Engine.roots.Remove(prefab);
            }
        }

        public static Object Load(string path) => assets.TryGetValue(path, out var asset) ? asset : null;
        public static Object Load(string path, Type type) => type.IsInstanceOfType(Load(path)) ? Load(path) : null;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
    }

    // 代替扬声器：打印音效名和音量
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;

        public void Play()
        {
            Console.WriteLine("sound: {0}, volume {1}", clip.name, volume.ToString(CultureInfo.InvariantCulture));
        }
    }
}
