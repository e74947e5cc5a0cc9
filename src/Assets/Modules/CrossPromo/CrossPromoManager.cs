/*
 * Keeps cross-promo views supplied with a promoted app. Creating Instance starts a coroutine that
 * waits for Init, then every 300 seconds fetches the index JSON for the project and platform,
 * rebuilds the items for other apps and starts their image loads. HandleUpdates runs after each
 * fetch, each finished load, each games-counter change and each attach or detach, and gives every
 * view without an item the first ready one. Views that already show an item keep it across
 * refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Modules.Config;
using Assets.Modules.Server;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;

namespace Assets.Modules.CrossPromo
{
    public class CrossPromoManager
    {
        private static CrossPromoManager _crossPromoManager;

        private bool _isInitialized = false;
        private string _platformName = null;
        private string _projectName = null;

        private List<CrossPromoView> _crossPromoViews = new List<CrossPromoView>();
        private CrossPromoConfig _crossPromoConfig;

        private List<CrossPromoConfigItemDynamic> _itemsDynamic = new List<CrossPromoConfigItemDynamic>();

        public CrossPromoManager()
        {
            Singleton<CoroutineManager>.Instance.StartCoroutine(WaitAndLoadConfig());

            // The counter drives each item's MinPlays check, so a change can make an item ready.
            GamesCounter.Instance.CounterChanged += HandleCounterChanged;
        }

        public static CrossPromoManager Instance
        {
            get
            {
                if (_crossPromoManager == null)
                {
                    _crossPromoManager = new CrossPromoManager();
                }
                return _crossPromoManager;
            }
        }

        private void HandleCounterChanged(object sender, EventArgs e)
        {
            HandleUpdates();
        }

        private IEnumerator WaitAndLoadConfig()
        {
            // Nothing is requested until Init supplies the project and platform names that
            // GetIndexUrl needs.
            while (!_isInitialized)
            {
                yield return null;
            }

            while (true)
            {
                yield return null;

                bool finished = false;
                CrossPromoConfig config = null;
                RequestsManager.Instance.AddRequest(
                    new CustomRequest(GetIndexUrl(), r =>
                    {
                        finished = true;
                        config = new CrossPromoConfig();
                        // Any exception while parsing or deserializing also leaves config null.
                        try
                        {
                            if (!config.Deserialize((Dictionary<string, object>)Json.Deserialize(r.Text)))
                            {
                                config = null;
                            }
                        }
                        catch
                        {
                            config = null;
                        }
                    })
                );

                // The callback comes from the request queue, so the coroutine checks this flag
                // once a frame until it fires.
                while (!finished)
                {
                    yield return null;
                }

                // When the fetch fails, the previous config and items stay in use until the next
                // cycle.
                if (config != null)
                {
                    _crossPromoConfig = config;
                    _itemsDynamic.Clear();
                    _itemsDynamic = _crossPromoConfig
                        .EnabledItems()
                        .Where(e => string.Compare(e.AppName, _projectName, StringComparison.OrdinalIgnoreCase) != 0)
                        .Select(i => new CrossPromoConfigItemDynamic(i))
                        .ToList();

                    foreach (var item in _itemsDynamic)
                    {
                        // Each load refreshes views when it completes, because downloads finish
                        // one at a time through the queue.
                        item.LoadData(() =>
                        {
                            HandleUpdates();
                        });
                    }
                }

                HandleUpdates();

                // The index is fetched again five minutes later, even after a failure.
                yield return new WaitForSeconds(300);
            }
        }

        private void HandleUpdates()
        {
            foreach (var view in _crossPromoViews)
            {
                if (view.Item != null)
                {
                    continue;
                }

                // All empty views get the same first ready item in list order, and null hides a
                // view when none is ready.
                view.SetCrossPromoConfigItemDynamic(_itemsDynamic.FirstOrDefault(i => i.IsReady));
            }
        }

        public void AttachView(CrossPromoView view)
        {
            _crossPromoViews.Add(view);
            HandleUpdates();
        }

        public void DetachView(CrossPromoView view)
        {
            _crossPromoViews.Remove(view);
            HandleUpdates();
        }

        private string GetIndexUrl()
        {
            // The base address comes from eldavel.cfg, so a run can point it at another server.
            return BzConfig.Instance.GetString("crosspromo_url", "https://promo-host.example/") + _projectName + "/" + _platformName + "/crosspromo/index.json";
        }

        public void Init(string platformName, string projectName)
        {
            // Only the first call takes effect, and later names are ignored.
            if (_isInitialized)
                return;

            _platformName = platformName;
            _projectName = projectName;

            _isInitialized = true;
        }
    }
}
