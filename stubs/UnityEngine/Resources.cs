// A stand-in for Unity's engine, written for this game: the game's data files, the application and its log.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Files(Path.GetDirectoryName(path)).Where(file => Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                .Select(Read).OfType<T>().FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Files(path).Select(Read).OfType<T>().OrderBy(asset => asset.name, StringComparer.Ordinal).ToArray();
        }

        private static string[] Files(string path)
        {
            string folder = Path.Combine(Application.dataPath, "Resources", path);
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        public static T GetBuiltinResource<T>(string path) where T : Object, new()
        {
            // Makes only an empty object named after the path, where Unity returns its built-in
            // asset.
            return new T { name = path };
        }

        private static Object Read(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".txt":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
                case ".shader":
                    return new Shader { name = name };
                case ".png":
                    byte[] header = File.ReadAllBytes(file);
                    int width = header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19];
                    int height = header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23];
                    return new Sprite { name = name, textureRect = new Rect(0, 0, width, height) };
            }
            return null;
        }
    }

    public static class Application
    {
        public static string dataPath { get; set; }
        public static bool quitting;

        /// <summary>
        /// Only sets a flag, which the host's input loop checks, whereas Unity closes a built
        /// player.
        /// </summary>
        public static void Quit()
        {
            quitting = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
