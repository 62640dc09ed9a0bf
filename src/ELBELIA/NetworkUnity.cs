/*
 * Adapts Unity Ads and Unity Analytics to the AdNetwork base. Each Init method takes a game id in
 * parameters[0] and placement ids after it, and ConfigureWithGameId initializes the SDK the first
 * time it can. Images and videos rotate through their placement lists: IsAdAvailable moves a
 * shared index to the first ready placement, and PlayAd shows that placement and then advances the
 * index past it. Show results come back through callbacks that report AdFinished and, for
 * completed videos, RewardsReceived; banners load and show through Advertisement.Banner using the
 * shared _bannerState and _bannerCanceled flags.
 */
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

namespace ELBELIA
{
    public class NetworkUnity : AdNetwork
    {
        /// <summary>
        /// Set only after Advertisement.Initialize is called; until then every ConfigureWithGameId
        /// call reruns its checks.
        /// </summary>
        private bool configured;
        public string _gameId;

        private string[] _placementsImage;
        /// <summary>
        /// Index into _placementsImage shared by IsAdAvailable and PlayAd; each increment wraps to
        /// 0 when it reaches the array length.
        /// </summary>
        private int placementImgIndex;

        private string[] _placementsVideo;
        private int placementVidIndex;

        private string _placementBanner;

        public NetworkUnity(NetworkParams[] parameters) : base(parameters)
        {
        }

        #region NetworkMethods

        public override void InitImage(string[] parameters)
        {
            // Fewer than two elements means there are no placements, so nothing is stored and the
            // SDK is not configured from this call.
            if (parameters.Length >= 2)
            {
                DebugLog("Init Image with gameId: " + parameters[0]);
                // Example: parameters {g, a, b} give game id g and _placementsImage {a, b}; the
                // list is replaced on each call.
                _placementsImage = new string[parameters.Length - 1];
                for (int i = 0; i < _placementsImage.Length; i++)
                {
                    DebugLog("Image placementId: " + parameters[i + 1]);
                    _placementsImage[i] = parameters[i + 1];
                }

                ConfigureWithGameId(parameters[0]);
            }
            else
            {
                DebugLog("Failed to initialize Image. PlacementsIds are empty.");
            }
        }

        public override void InitVideo(string[] parameters)
        {
            if (parameters.Length >= 2)
            {
                DebugLog("Init Video with gameId: " + parameters[0]);
                _placementsVideo = new string[parameters.Length - 1];
                for (int i = 0; i < _placementsVideo.Length; i++)
                {
                    DebugLog("Video placementId: " + parameters[i + 1]);
                    _placementsVideo[i] = parameters[i + 1];
                }

                ConfigureWithGameId(parameters[0]);
            }
            else
            {
                DebugLog("Failed to initialize Video. PlacementsIds are empty.");
            }
        }

        public override void InitBanner(string[] parameters)
        {
            if (parameters.Length >= 2)
            {
                DebugLog("Init Banner with gameId: " + parameters[0] + ", placementId: " + parameters[1]);

                // Only parameters[1] is kept; any further elements are ignored for banners.
                _placementBanner = parameters[1];
                ConfigureWithGameId(parameters[0]);
            }
            else
            {
                DebugLog("Failed to initialize Banner. PlacementId is null or empty.");
            }
        }

        private void ConfigureWithGameId(string gameId)
        {
            // An empty game id returns here silently, as does any call after configuration, so the
            // first usable game id wins.
            if (configured || string.IsNullOrEmpty(gameId)) return;
            _gameId = gameId;

            if (string.IsNullOrEmpty(_gameId))
            {
                DebugLog("Failed to initialize Unity Ads. Game ID is null or empty.");
            }
            else if (!Advertisement.isSupported)
            {
                DebugLog("Unable to initialize Unity Ads. Platform not supported.");
            }
            else if (Advertisement.isInitialized)
            {
                // configured stays false in this branch and in the unsupported one, so a later
                // Init call checks again.
                DebugLog("Unity Ads is already initialized.");
            }
            else
            {
                DebugLog("Unity: Initialize Unity Ads using Game ID " + _gameId + " with Test Mode " +
                         (enableTestMode ? "enabled" : "disabled"));
                // Test mode follows the base-class enableTestMode flag.
                Advertisement.Initialize(_gameId, enableTestMode);
                configured = true;
            }
        }

        public override bool IsAdAvailable(string placeId, string adType, bool incrementRuns = false)
        {
            // Nothing is reported available before the SDK has finished initializing.
            if (!Advertisement.isInitialized) return false;

            bool available = false;
            switch (adType)
            {
                case "image":
                    if (_placementsImage != null)
                    {
                        // Checks each placement at most once, starting at the saved index and
                        // wrapping. Example: three placements at index 1, with placement 1 not
                        // ready and placement 2 ready: the index moves to 2 and the loop stops
                        // with true. If none is ready, the index ends where it began.
                        for (int i = 0; i < _placementsImage.Length; i++)
                        {
                            available = Advertisement.IsReady(_placementsImage[placementImgIndex]);
                            if (available)
                                break;
                            placementImgIndex++;
                            if (placementImgIndex >= _placementsImage.Length)
                                placementImgIndex = 0;
                        }
                    }

                    if (!available)
                        DebugLog("Image is NOT available");
                    else
                        DebugLog("Image is available");
                    break;
                case "video":
                    if (_placementsVideo != null)
                    {
                        for (int i = 0; i < _placementsVideo.Length; i++)
                        {
                            available = Advertisement.IsReady(_placementsVideo[placementVidIndex]);
                            if (available)
                                break;
                            placementVidIndex++;
                            if (placementVidIndex >= _placementsVideo.Length)
                                placementVidIndex = 0;
                        }
                    }

                    if (!available)
                        DebugLog("Video is NOT available");
                    else
                        DebugLog("Video is available");
                    break;
                case "banner":
                    // Banner is reported available without checking whether one is loaded.
                    available = true;
                    DebugLog("Banner is available.");
                    break;
            }

            return available;
        }

        public override bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null)
        {
            if (!Advertisement.isInitialized) return false;

            bool success = false;
            // IsAdAvailable also moves the placement index to a ready placement, and the cases
            // below rely on that position.
            if (IsAdAvailable(placeId, adType))
            {
                switch (adType)
                {
                    case "image":
                        if (Advertisement.IsReady(_placementsImage[placementImgIndex]))
                        {
                            DebugLog("Image Show");
                            success = true;
                            startedPlaceId = placeId;
                            ShowOptions showOptionsImage = new ShowOptions();
                            showOptionsImage.resultCallback = OnImageFinished;
                            Advertisement.Show(_placementsImage[placementImgIndex], showOptionsImage);
                            // Advancing after a show makes the next play start at the following
                            // placement, spreading plays across the list.
                            placementImgIndex++;
                            if (placementImgIndex >= _placementsImage.Length)
                                placementImgIndex = 0;
                        }
                        break;
                    case "video":
                        if (Advertisement.IsReady(_placementsVideo[placementVidIndex]))
                        {
                            DebugLog("Video Show");
                            success = true;
                            startedPlaceId = placeId;
                            ShowOptions showOptionsVideo = new ShowOptions();
                            showOptionsVideo.resultCallback = OnVideoFinished;
                            Advertisement.Show(_placementsVideo[placementVidIndex], showOptionsVideo);
                            placementVidIndex++;
                            if (placementVidIndex >= _placementsVideo.Length)
                                placementVidIndex = 0;
                        }
                        break;
                    case "banner":
                        // Unity banners always use position 1, so a shown banner sets _bannerState
                        // to -1; the banner case returns false.
                        _bannerPosition = 1;  
                        DebugLog("Banner Show: " + _bannerPosition);
                        StartBanner();
                        break;
                }
            }
            else
            {
                DebugLog("Can't Play " + adType + ", Not Available");
            }

            return success;
        }

        private void StartBanner()
        {
            DebugLog("StartBanner");
            _bannerCanceled = false;
            // A banner loaded earlier and hidden by CancelBanner is shown again without a new
            // load.
            if (Advertisement.Banner.isLoaded)
            {
                ShowBanner();
            }
            else
            {
                BannerLoadOptions options = new BannerLoadOptions();
                options.loadCallback = OnBannerLoaded;
                options.errorCallback = OnBannerError;
                Advertisement.Banner.Load(_placementBanner, options);
            }

        }

        private void ShowBanner()
        {
            BannerOptions options = new BannerOptions();
            options.showCallback =  OnBannerShown;
            options.hideCallback = OnBannerHidden;
            Advertisement.Banner.Show(_placementBanner, options);
            // AdBannerShown fires only on the first show since the last CancelBanner, the only
            // place that resets _bannerState to 0.
            if (_bannerState == 0)
            {
                _bannerState = (_bannerPosition == 0) ? 1 : -1;
                AdBannerShown(_bannerPosition);
            }
        }
        
        public override void CancelBanner()
        {
            DebugLog("CancelBanner: " + _bannerPosition);
            _bannerCanceled = true;
            _bannerState = 0;
            AdBannerHidden();
            
            // Hide leaves the banner loaded, which lets StartBanner show it again directly.
            Advertisement.Banner.Hide();
        }

        #endregion

        #region UnityDelegates

        private void OnImageFinished(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    DebugLog("Image completed.");
                    break;
                case ShowResult.Skipped:
                    DebugLog("Image was skipped.");
                    break;
                case ShowResult.Failed:
                    DebugLog("Image failed to show.");
                    break;
            }

            // AdFinished is sent whatever the ShowResult was.
            if (startedPlaceId != null)
            {
                AdFinished(startedPlaceId);
            }
        }

        private void OnVideoFinished(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    DebugLog("Video completed.");
                    break;
                case ShowResult.Skipped:
                    DebugLog("Video was skipped.");
                    break;
                case ShowResult.Failed:
                    DebugLog("Video failed to show.");
                    break;
            }

            if (startedPlaceId != null)
            {
                // Only a fully watched video earns a reward; skipped or failed shows still send
                // AdFinished.
                if (result == ShowResult.Finished)
                {
                    RewardsReceived(startedPlaceId);
                }

                AdFinished(startedPlaceId);
            }
        }

        private void OnBannerLoaded()
        {
            DebugLog("Banner loaded. Canceled: " + _bannerCanceled);
            
            // A cancel issued while the load was pending stops the banner from being shown.
            if (_bannerCanceled)
            {
                return;
            }

            ShowBanner();
        }

        private void OnBannerError(string message)
        {
            // Errors are only logged: there is no retry, and _bannerState is unchanged.
            DebugLog("Banner Error:" + message);
        }

        private void OnBannerShown()
        {
            DebugLog("Banner Shown.");
        }

        private void OnBannerHidden()
        {
            DebugLog("Banner Hidden.");
        }

        #endregion

        #region Analytics

        public override void InitTracking(string[] parameters)
        {
            if (parameters != null && parameters.Length > 0)
            {
                // InvariantCulture makes "1.5" parse the same under every device locale, and
                // float.Parse throws on malformed text; with no parameter, the existing multiplier
                // is kept.
                _revenueMultiplier = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
            }

            DebugLog("Init Tracking, revenue multiplier: " + _revenueMultiplier);
            
            Analytics.enabled = true;
        }

        public override bool TrackPurchase(string productId, float revenue, string currencyCode)
        {
            if (!Analytics.enabled) return false;

            DebugLog("Track purchase: " + productId + ", revenue: " + revenue + " " + currencyCode);
            // Example: revenue 4.99 with multiplier 0.7 records about 3.493 in the given currency.
            Analytics.Transaction(productId, (decimal) (revenue * _revenueMultiplier), currencyCode);
            return true;
        }

        public virtual bool TrackEvent(string eventKey, Dictionary<string, object> dic = null)
        {
            if (!Analytics.enabled) return false;

            DebugLog("Track event: " + eventKey);
            // A null dictionary sends the event with no parameters.
            if (dic == null)
                Analytics.CustomEvent(eventKey);
            else
                Analytics.CustomEvent(eventKey, dic);

            return true;
        }

        #endregion
    }
}
