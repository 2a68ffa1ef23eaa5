// Stand-in for UnityEngine.Resources (Unity engine): assets the host registers, else files under the output's
// Resources folder (.xml/.txt -> TextAsset, .png -> Sprite with a Texture2D of the PNG's size).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// <summary>
        /// Only these extensions are found here, while Unity also loads other text files, such as
        /// .json or .bytes, as a TextAsset.
        /// </summary>
        static readonly string[] extensions = { ".xml", ".txt", ".png" };

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // A registered path wins over files (prefabs: the host's asset database).
        public static void Register(string path, Object asset) => registered[path] = asset;

        public static Object Load(string path)
        {
            if (registered.TryGetValue(path, out var asset) || loaded.TryGetValue(path, out asset))
            {
                return asset;
            }
            string file = Path.Combine(Root, path);
            string ext = extensions.FirstOrDefault(e => File.Exists(file + e));
            return ext == null ? null : loaded[path] = FromFile(file + ext);
        }

        /// <summary>
        /// A PNG loads only as a Sprite here, so Load&lt;Texture2D&gt; gives null, while Unity can
        /// return the image's Texture2D.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path == "" ? "" : path.TrimEnd('/') + "/";
            var names = registered.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    names.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                }
            }
            return names.Distinct().Select(Load).OfType<T>().ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
            {
                loaded.Remove(key);
            }
        }

        internal static void Reset() => loaded.Clear();

        static Object FromFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (!file.EndsWith(".png", StringComparison.Ordinal))
            {
                return new TextAsset(File.ReadAllText(file)) { name = name };
            }
            var head = new byte[24];
            using (var stream = File.OpenRead(file))
            {
                stream.ReadExactly(head);
            }
            int width = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(16));
            int height = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(20));
            var sprite = Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
