/*
 * Cuts a sprite-sheet texture into a grid of equal frames and keeps the list for each texture, so
 * repeated loads of a cached texture reuse the same sprites.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Modules.CrossPromo
{
    public class SpriteCreator
    {
        private static SpriteCreator _spriteCreator;

        /// <summary>
        /// Keyed by texture instance, so a later call for the same texture returns the stored list
        /// whatever frame counts it passes.
        /// </summary>
        private Dictionary<Texture2D, List<Sprite>> _sprites = new Dictionary<Texture2D, List<Sprite>>();

        public static SpriteCreator Instance
        {
            get
            {
                if (_spriteCreator == null)
                {
                    _spriteCreator = new SpriteCreator();
                }
                return _spriteCreator;
            }
        }

        public List<Sprite> GetOrCreateSprites(Texture2D texture, int framesHorizontal, int framesVertical)
        {
            if (_sprites.ContainsKey(texture))
            {
                return _sprites[texture];
            }

            var result = new List<Sprite>();
            // Integer division drops leftover pixels; e.g. a 500×256 texture split 4×2 gives
            // 125×128 frames.
            int spriteWidth = texture.width / framesHorizontal;
            int spriteHeight = texture.height / framesVertical;
            
            // Sprite rects count y from the bottom, so rows run from the top down and frames read
            // left to right, top row first.
            for (int j = framesVertical - 1; j >= 0; j--)
            {
                for (int i = 0; i < framesHorizontal; i++)
                {

                    result.Add(Sprite.Create(texture, new Rect(i * spriteWidth, j * spriteHeight, spriteWidth, spriteHeight), new Vector2(0.5f, 0.5f)));
                }
            }
            _sprites[texture] = result;

            return result;
        }
    }
}
