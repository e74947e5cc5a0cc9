// Stand-in for Unity's renderer, textures, sprites, camera, gizmos and audio: the device side is
// plain (nothing is drawn; a sound played is logged), while a texture keeps and reads its PNG bytes.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }

        public Material sharedMaterial
        {
            get { return material; }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Texture mainTexture { get; set; }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] _png;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Reads the width and height from a PNG header and keeps the bytes; false for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24 || !System.Linq.Enumerable.SequenceEqual(signature, System.Linq.Enumerable.Take(data, 8)))
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            _png = data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return _png;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class Camera : Behaviour
    {
    }

    /// <summary>
    /// Only the editor draws gizmos.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("play " + clip.name);
        }
    }

    public class AndroidJavaObject
    {
    }

    /// <summary>
    /// Java's calls reach a proxy through Invoke, by method name, private ones too.
    /// </summary>
    public class AndroidJavaProxy
    {
        public virtual object Invoke(string methodName, object[] args)
        {
            var method = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return method.Invoke(this, args);
        }
    }
}
