/*
 * Wraps one cross-promo config entry with what is needed to show it: the store link, the decoded
 * image and the sprite frames cut from it. LoadData gets the image from TextureCache or, on a
 * miss, queues a download through RequestsManager, then slices it with SpriteCreator. IsReady
 * turns true once all of these are present and the play count has reached the entry's minimum.
 */
using System;
using System.Collections.Generic;
using Assets.Modules.Server;
using Assets.Scripts;
using UnityEngine;

namespace Assets.Modules.CrossPromo
{
    public class CrossPromoConfigItemDynamic
    {
        private readonly CrossPromoConfigItem _crossPromoConfigItem;

        private string _url;
        private Texture2D _texture;
        private List<Sprite> _sprites;

        public CrossPromoConfigItemDynamic(CrossPromoConfigItem item)
        {
            _crossPromoConfigItem = item;

            // _url stays null when the entry has no store link, which keeps IsReady false.
            if (item.GooglePlayUrl != null)
            {
                _url = item.GooglePlayUrl;
            }
        }

        /// <summary>
        /// GamesCounter can change after loading, so readiness is worked out on each read rather
        /// than stored.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return !(string.IsNullOrEmpty(_url) ||
                         _texture == null ||
                         _sprites == null ||
                         _sprites.Count == 0 ||
                         GamesCounter.Instance.Counter < _crossPromoConfigItem.MinPlays);
            }
        }

        public string Url { get { return _url; } }

        public List<Sprite> Sprites { get { return _sprites; } }

        public float Delay { get { return _crossPromoConfigItem.ImageFramesDelay; } }

        public float DelayEnd { get { return _crossPromoConfigItem.ImageFramesDelayEnd; } }

        public void LoadData(Action result)
        {
            // The key includes the image version, so a new ImageVersion misses both the memory and
            // disk cache and fetches the new image; e.g. AppName "Game" with version 3 gives
            // "Game_3".
            var key = _crossPromoConfigItem.AppName + "_" + _crossPromoConfigItem.ImageVersion;

            var texture = TextureCache.Instance.Get(key);

            if (texture != null)
            {
                _texture = texture;
                _sprites = SpriteCreator.Instance.GetOrCreateSprites(_texture, _crossPromoConfigItem.ImageFramesHorizontal, _crossPromoConfigItem.ImageFramesVertical);
                return;
            }

            // The callback also runs for failed requests, and result is invoked after every
            // outcome so the caller can refresh views.
            RequestsManager.Instance.AddRequest(
                new CustomRequest(_crossPromoConfigItem.ImageUrl,
                r =>
                {
                    try
                    {
                        if (r.IsSuccess && r.Data != null && r.Data.Length > 0)
                        {
                            _texture = new Texture2D(1, 1);
                            // LoadImage reports bytes it cannot decode by returning false.
                            if (!_texture.LoadImage(r.Data))
                            {
                                throw new FormatException("The image of " + key + " cannot be decoded.");
                            }

                            TextureCache.Instance.Put(key, _texture);

                            _sprites = SpriteCreator.Instance.GetOrCreateSprites(_texture, _crossPromoConfigItem.ImageFramesHorizontal, _crossPromoConfigItem.ImageFramesVertical);
                        }
                    }
                    catch
                    {
                        // Clearing the texture after any failure, including the thrown decode
                        // error, keeps IsReady false.
                        _texture = null;
                    }
                    result();
                })
            );
        }
    }
}
