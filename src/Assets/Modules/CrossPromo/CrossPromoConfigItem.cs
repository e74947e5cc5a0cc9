/*
 * Holds one cross-promotion entry, filled from a JSON object by Deserialize and read through
 * getters. The app name comes from the key the entry was stored under, not from the object itself.
 */
using System;
using System.Collections.Generic;


namespace Assets.Modules.CrossPromo
{
    public partial class CrossPromoConfigItem : IDictionarySerializable
    {
        private bool _enabled;
        private string _googlePlayUrl;
        private string _appStoreUrl;
        private string _imageUrl;
        private int _imageFramesHorizontal;
        private int _imageFramesVertical;
        private int _imageVersion;

        private string _name;
        private string _fullName;

        private float _imageFramesDelay;
        private float _imageFramesDelayEnd;

        private int _minPlays;
        private readonly string _appName;


        /// <summary>
        /// appName is kept as given; CrossPromoConfig passes the key from "promotions".
        /// </summary>
        public CrossPromoConfigItem(string appName)
        {
            this._appName = appName;
        }

        public bool Deserialize(Dictionary<string, object> dict)
        {
            try
            {
                // All twelve keys are required. A missing key or a value that will not parse
                // throws, and the method returns false, leaving any fields set before that point
                // in place. Each value goes through ToString first, so a JSON true reads as "True"
                // and parses, and a JSON 3 reads as "3".
                this._enabled = Boolean.Parse(dict["enabled"].ToString());
                this._name = dict["name"].ToString();
                this._fullName = dict["full_name"].ToString();
                this._imageUrl = dict["image_url"].ToString();
                this._appStoreUrl = dict["app_url_appstore"].ToString();
                this._googlePlayUrl = dict["app_url_googleplay"].ToString();
                // Int32.Parse rejects fractional text, so a min_plays of 2.5 fails the whole
                // entry.
                this._minPlays = Int32.Parse(dict["min_plays"].ToString());
                this._imageVersion = Int32.Parse(dict["image_version"].ToString());
                // The frame fields are stored as given; nothing here checks that the frame counts
                // are positive or the delays non-negative.
                this._imageFramesDelay = float.Parse(dict["image_frames_delay"].ToString());
                this._imageFramesDelayEnd = float.Parse(dict["image_frames_delay_end"].ToString());
                this._imageFramesHorizontal = Int32.Parse(dict["image_frames_horizontal"].ToString());
                this._imageFramesVertical = Int32.Parse(dict["image_frames_vertical"].ToString());

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool Enabled
        {
            get { return this._enabled; }
        }

        public string AppName
        {
            get { return this._appName; }
        }

        public int ImageVersion
        {
            get { return this._imageVersion; }
        }

        public string GooglePlayUrl
        {
            get { return this._googlePlayUrl; }
        }

        public string AppStoreUrl
        {
            get { return this._appStoreUrl; }
        }

        public string ImageUrl
        {
            get { return this._imageUrl; }
        }

        public int ImageFramesHorizontal
        {
            get { return this._imageFramesHorizontal; }
        }

        public int ImageFramesVertical
        {
            get { return this._imageFramesVertical; }
        }

        public float ImageFramesDelay
        {
            get { return this._imageFramesDelay; }
        }

        public float ImageFramesDelayEnd
        {
            get { return this._imageFramesDelayEnd; }
        }

        public int MinPlays
        {
            get { return _minPlays; }
        }
    }
}
