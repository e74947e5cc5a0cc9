/*
 * Holds downloaded promo images in memory, keyed by name, and mirrors each one as a PNG under
 * persistentDataPath/texture_cache. The singleton's constructor reloads every file from that
 * folder, so Get finds images fetched in an earlier run without a download. Put adds to memory
 * first and then writes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Modules.CrossPromo
{
    public class TextureCache
    {
        private static TextureCache _textureCache;

        private Dictionary<string, Texture2D> _cache = new Dictionary<string, Texture2D>();

        private TextureCache()
        {
            try
            {
                // Any exception, such as the folder not existing yet on first run, stops loading
                // silently and leaves the cache partly or wholly empty.
                foreach (var file in Directory.GetFiles(GetDirectory()))
                {
                    var bytes = File.ReadAllBytes(file);

                    if (bytes != null && bytes.Length > 0)
                    {
                        var texture = new Texture2D(1, 1);
                        // A file that does not decode is left out, so its image is downloaded again.
                        if (texture.LoadImage(bytes))
                        {
                            // The file name without its ".png" gives back the same key that Put
                            // wrote.
                            _cache[Path.GetFileNameWithoutExtension(file)] = texture;
                        }
                    }
                }
            }
            catch { }
        }

        public static TextureCache Instance
        {
            get
            {
                if (_textureCache == null)
                {
                    _textureCache = new TextureCache();
                }
                return _textureCache;
            }
        }

        public Texture2D Get(string key)
        {
            return _cache.ContainsKey(key) ? _cache[key] : null;
        }

        public void Put(string key, Texture2D texture)
        {
            // The memory entry stays even if the disk write below fails, and errors from that
            // write are ignored.
            _cache[key] = texture;

            try
            {
                var path = Path.Combine(GetDirectory(), key + ".png");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                Debug.Log("write " + key + " texture to " + path);
                File.WriteAllBytes(path, texture.EncodeToPNG());
            }
            catch (Exception e)
            {

            }
        }

        private string GetDirectory()
        {
            return Path.Combine(Application.persistentDataPath, "texture_cache");
        }
    }
}
