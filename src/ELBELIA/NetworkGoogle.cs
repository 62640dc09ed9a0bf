/*
 * Adapts the Google Mobile Ads SDK to the AdNetwork base for three ad kinds: interstitial images,
 * rewarded videos and banners. Each Init method first starts the SDK once with the app id in
 * parameters[0], then takes a unit id from parameters[1]; images and videos start loading at once,
 * while a banner only stores its id until PlayAd asks for it. SDK events drive the rest: a load
 * failure gets one retry, and closing an ad reports AdFinished (plus RewardsReceived for a
 * rewarded video) and preloads the next one. Banner visibility is tracked in the shared
 * _bannerState, _bannerCanceled and _bannerLoaded fields.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

namespace ELBELIA
{
    public class NetworkGoogle : AdNetwork
    {
        private string _appId;
        /// <summary>
        /// Set by the first InitMobileAds call, so the SDK is initialized with only that first app
        /// id and later ones are ignored.
        /// </summary>
        private bool _appInitialized;

        private string _imageUnitId;
        private InterstitialAd interstitialImage;

        /// <summary>
        /// Cleared by PlayAd before each video and set by VideoRewarded; VideoClosed reads it to
        /// decide whether to report a reward.
        /// </summary>
        private bool _rewardsReceived;
        private string _videoUnitId;
        private RewardBasedVideoAd rewardVideo;

        private string _bannerUnitId;
        /// <summary>
        /// True only after BannerLoaded accepts a load; CancelBanner destroys the view only when
        /// this is set.
        /// </summary>
        private bool _bannerLoaded;
        private BannerView bannerView;


        public NetworkGoogle(NetworkParams[] parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Retries left after a video load failure; VideoLoaded resets it to 1, so each run of
        /// failures gets one retry before rewardVideo is dropped.
        /// </summary>
        int tryReload = 1;
        /// <summary>
        /// The same one-retry budget for the interstitial, reset by ImageLoaded.
        /// </summary>
        int tryReloadImage = 1;
        
        void InitMobileAds(string appId)
        {
            if (_appInitialized) return;
            _appInitialized = true;
            
            _appId = appId;
            MobileAds.Initialize(_appId);
        }

        #region External functions

        public override void InitImage(string[] parameters)
        {
            // parameters[0] is read without a length check, so each Init method needs at least one
            // element or it throws IndexOutOfRangeException.
            InitMobileAds(parameters[0]);
            
            // A missing second element leaves the unit id null, which the check below turns into a
            // logged early return with no interstitial created.
            _imageUnitId = (parameters.Length > 1) ? parameters[1] : null;
            
            DebugLog("Init Image with imageUnitId: " + _imageUnitId);
            
            if (string.IsNullOrEmpty(_imageUnitId))
            {
                DebugLog("Failed to initialize Image. UnitID is null or empty.");
                return;
            }
            
            InitImageWithUnitId(_imageUnitId);
        }

        public override void InitVideo(string[] parameters)
        {
            InitMobileAds(parameters[0]);
            
            _videoUnitId = (parameters.Length > 1) ? parameters[1] : null;
            
            DebugLog("Init Video with videoUnitId: " + _videoUnitId);
            
            if (string.IsNullOrEmpty(_videoUnitId))
            {
                DebugLog("Failed to initialize Video. UnitID is null or empty.");
                return;
            }
            
            // RewardBasedVideoAd.Instance is a shared singleton, so the handlers attach to that
            // one object rather than to a per-call ad.
            rewardVideo = RewardBasedVideoAd.Instance;
            // Called when an ad request has successfully loaded.
            rewardVideo.OnAdLoaded += VideoLoaded;
            // Called when an ad request failed to load.
            rewardVideo.OnAdFailedToLoad += VideoFailedToLoad;
            // Called when an ad is shown.
            rewardVideo.OnAdOpening += VideoOpened;
            // Called when the ad starts to play.
            rewardVideo.OnAdStarted += VideoStarted;
            // Called when the user should be rewarded for watching a video.
            rewardVideo.OnAdRewarded += VideoRewarded;
            // Called when the ad is closed.
            rewardVideo.OnAdClosed += VideoClosed;
            // Called when the ad click caused the user to leave the application.
            rewardVideo.OnAdLeavingApplication += VideoLeftApplication;

            // This first video request is built directly rather than through CreateAdRequest, so
            // no test devices are added to it.
            AdRequest request = new AdRequest.Builder().Build();
            rewardVideo.LoadAd(request, _videoUnitId);
        }

        public override void InitBanner(string[] parameters)
        {
            InitMobileAds(parameters[0]);
            
            _bannerUnitId = (parameters.Length > 1) ? parameters[1] : null;
            
            DebugLog("Init Banner with bannerUnitId: " + _bannerUnitId);
            
            // A valid unit id is only stored here; no BannerView exists until PlayAd runs the
            // banner case.
            if (string.IsNullOrEmpty(_bannerUnitId))
            {
                DebugLog("Failed to initialize Banner. UnitID is null or empty.");
                return;
            }
        }

        /// <summary>
        /// Image and video count as available only when their ad object exists and reports
        /// IsLoaded; banner is always reported available, and any other adType returns false.
        /// </summary>
        public override bool IsAdAvailable(string placeId, string adType, bool incrementRuns = false)
        {
            bool available = false;
            switch (adType)
            {
                case "image":
                    available = interstitialImage != null && interstitialImage.IsLoaded();
                    if (!available) DebugLog("Image is NOT available.");
                    else DebugLog("Image is available.");
                    break;
                case "video":
                    available = rewardVideo != null && rewardVideo.IsLoaded();
                    if (!available) DebugLog("Video is NOT available.");
                    else DebugLog("Video is available.");
                    break;
                case "banner":
                    available = true;
                    DebugLog("Banner is available.");
                    break;
            }
            return available;
        }

        public override bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null)
        {
            bool success = false;
            switch (adType)
            {
                case "image":
                    if (interstitialImage != null && interstitialImage.IsLoaded())
                    {
                        DebugLog("Image Show.");
                        success = true;
                        // startedPlaceId is what ImageClosed later passes to AdFinished.
                        startedPlaceId = placeId;
                        interstitialImage.Show();
                    }
                    break;
                case "video":
                    if (rewardVideo != null && rewardVideo.IsLoaded())
                    {
                        DebugLog("Video Show.");
                        success = true;
                        // Reset so a reward from an earlier video cannot carry into this one.
                        _rewardsReceived = false;
                        startedPlaceId = placeId;
                        rewardVideo.Show();
                    }
                    break;
                case "banner":
                    // Position defaults to 0 (top), and int.Parse throws FormatException if the
                    // setting is not an integer. Example: a value of "1" gives AdPosition.Bottom
                    // and, once loaded, _bannerState -1.
                    _bannerPosition = 0;
                    if (parameters != null && parameters.ContainsKey("am.kAdsSettingsPlacePosition"))
                    {
                        _bannerPosition = int.Parse(parameters["am.kAdsSettingsPlacePosition"]);
                    }
                    DebugLog("Banner Show: " + _bannerPosition);
                    // The banner case leaves success false; whether the banner appears is reported
                    // later by BannerLoaded through AdBannerShown.
                    StartBannerWithUnitId(_bannerUnitId);
                    break;
            }

            return success;
        }

        public override void CancelBanner()
        {
            DebugLog("CancelBanner: " + _bannerPosition);
            
            // Setting the canceled flag lets BannerLoaded destroy a banner whose load is still in
            // flight.
            _bannerCanceled = true;
            _bannerState = 0;
            AdBannerHidden();
            
            // A view still loading is not destroyed here; if its load later succeeds, BannerLoaded
            // sees the canceled flag and destroys it.
            if (_bannerLoaded && bannerView != null)
            {
                try
                {
                    bannerView.Destroy();
                    bannerView = null;
                }
                catch (Exception e)
                {
                    DebugLog(e.Message);
                }
            }
        }

        public override void UpdateBanner()
        {
            // Reloads only a banner that is loaded and currently shown (_bannerState nonzero); the
            // reload fires BannerLoaded again, which leaves the shown state alone because
            // _bannerState is already set.
            if (_bannerLoaded && bannerView != null && _bannerState != 0)
            {
                DebugLog("UpdateBanner position: " + _bannerPosition);
                AdRequest request = CreateAdRequest();
                bannerView.LoadAd(request);
            }
        }

        private AdRequest CreateAdRequest()
        {
            AdRequest request = new AdRequest.Builder().Build();
            // enableTestMode comes from the base class; when it is set, five test device ids are
            // attached to every request built here.
            if (enableTestMode)
            {
                request.TestDevices.Add("TEST_DEVICE_ID_1");
                request.TestDevices.Add("TEST_DEVICE_ID_2");
                request.TestDevices.Add("TEST_DEVICE_ID_3");
                request.TestDevices.Add("TEST_DEVICE_ID_4");
                request.TestDevices.Add("TEST_DEVICE_ID_5");
            }
            return request;
        }
        
        #endregion


        #region Image

        /// <summary>
        /// Builds a fresh InterstitialAd each time, wiring its handlers and starting its load;
        /// callers overwrite interstitialImage, so the previous instance has to be destroyed
        /// separately.
        /// </summary>
        void InitImageWithUnitId(string adUnitId)
        {
            DebugLog("Initialize Image using UnitID: " + adUnitId);

            // Create an interstitial image.
            interstitialImage = new InterstitialAd(adUnitId);
            // Called when an ad request has successfully loaded.
            interstitialImage.OnAdLoaded += ImageLoaded;
            // Called when an ad request failed to load.
            interstitialImage.OnAdFailedToLoad += ImageFailedToLoad;
            // Called when an ad is shown.
            interstitialImage.OnAdOpening += ImageOpened;
            // Called when the ad is closed.
            interstitialImage.OnAdClosed += ImageClosed;
            // Called when the ad click caused the user to leave the application.
            interstitialImage.OnAdLeavingApplication += ImageClicked;
            // Load the interstitial with the request.
            interstitialImage.LoadAd(CreateAdRequest());
        }
        
        public void ImageLoaded(object sender, EventArgs args)
        {
            DebugLog("Image loaded.");
            tryReloadImage = 1;
        }

        public void ImageFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            DebugLog("Image failed to load: " + args.Message);

            // The field is cleared before Destroy so IsAdAvailable and PlayAd see no ad while a
            // retry builds a new one. Trace: the first failure takes tryReloadImage from 1 to 0
            // and retries; a second failure in a row leaves interstitialImage null.
            var interstitial = interstitialImage;
            interstitialImage = null;
            interstitial.Destroy();   

            if (tryReloadImage > 0)
            {
                tryReloadImage--;
                InitImageWithUnitId(_imageUnitId);
            }
        }

        public void ImageOpened(object sender, EventArgs args)
        {
            DebugLog("Image opened.");
        }

        public void ImageClosed(object sender, EventArgs args)
        {
            DebugLog("Image closed.");

            // The shown instance is held here so it can be destroyed after the replacement
            // interstitial is created and starts loading.
            var interstitial = interstitialImage;
            
            if (startedPlaceId != null)
            {
                AdFinished(startedPlaceId);
            }
            
           InitImageWithUnitId(_imageUnitId);     
           interstitial.Destroy();
        }

        public void ImageClicked(object sender, EventArgs args)
        {
            DebugLog("Image clicked.");
        }
        
        #endregion


        #region Video

        
        public void VideoLoaded(object sender, EventArgs args)
        {
            DebugLog("Video loaded.");
            tryReload = 1;
        }

        public void VideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            DebugLog("Video failed to load: " + args.Message);
            
            // Trace: with tryReload 1, the first failure drops it to 0 and reloads; a second
            // failure in a row sets rewardVideo to null, so IsAdAvailable and PlayAd report no
            // video until InitVideo runs again.
            if (tryReload > 0)
            {
                tryReload--;
                AdRequest request = new AdRequest.Builder().Build();
                rewardVideo.LoadAd(request, _videoUnitId);
            }
            else
            {
                rewardVideo = null;
            }
        }

        public void VideoOpened(object sender, EventArgs args)
        {
            DebugLog("Video opened.");
        }

        public void VideoClosed(object sender, EventArgs args)
        {
            DebugLog("Video closed.");

            // RewardsReceived goes out before AdFinished, and only if VideoRewarded fired during
            // this showing.
            if (startedPlaceId != null)
            {
                if (_rewardsReceived)
                {
                    RewardsReceived(startedPlaceId);
                }
                AdFinished(startedPlaceId);
            }

            // The next video is requested right after closing so one can be ready for the
            // following PlayAd.
            AdRequest request = new AdRequest.Builder().Build();
            rewardVideo.LoadAd(request, _videoUnitId);
        }

        public void VideoStarted(object sender, EventArgs args)
        {
            DebugLog("Video Started.");
        }

        public void VideoRewarded(object sender, Reward args)
        {
            DebugLog("Video received reward " + args.Amount.ToString() + " " + args.Type);
            _rewardsReceived = true;
        }

        public void VideoLeftApplication(object sender, EventArgs args)
        {
            DebugLog("Video left application");
        }
        
        #endregion
        
        
        #region Banner
        
        /// <summary>
        /// Clears both flags so a cancel from an earlier banner does not discard this load. An
        /// existing view is reused, so its position stays the one chosen when it was created; only
        /// a new view reads _bannerPosition.
        /// </summary>
        void StartBannerWithUnitId(string adUnitId)
        {
            DebugLog("StartBannerWithUnitId: " + adUnitId);
            
            _bannerCanceled = false;
            _bannerLoaded = false;

            if (bannerView == null)
            {
                // Create a gma banner.
                bannerView = new BannerView(adUnitId, AdSize.Banner, (_bannerPosition == 0) ? AdPosition.Top : AdPosition.Bottom);
                // Called when an ad request has successfully loaded.
                bannerView.OnAdLoaded += BannerLoaded;
                // Called when an ad request failed to load.
                bannerView.OnAdFailedToLoad += BannerFailedToLoad;
                // Called when an ad is shown.
                bannerView.OnAdOpening += BannerOpened;
                // Called when the ad is closed.
                bannerView.OnAdClosed += BannerClosed;
                // Called when the ad click caused the user to leave the application.
                bannerView.OnAdLeavingApplication += BannerClicked;
            }
            // Load the banner with the request.
            bannerView.LoadAd(CreateAdRequest());
        }

        public void BannerLoaded(object sender, EventArgs args)
        {
            DebugLog("Banner loaded. Canceled: " + _bannerCanceled);
            
            // A cancel arrived while the banner was loading, so the view is destroyed instead of
            // shown.
            if (_bannerCanceled)
            {
                _bannerLoaded = false;
                if (bannerView != null)
                {
                    try
                    {
                        bannerView.Destroy();
                        bannerView = null;
                    }
                    catch (Exception e)
                    {
                        DebugLog(e.Message);
                    }
                }

                return;
            }

            _bannerLoaded = true;
            // Shows and reports only when not already shown; _bannerState becomes 1 for position 0
            // (top) and -1 for any other position.
            if (bannerView != null && _bannerState == 0)
            {
                bannerView.Show();
                _bannerState = (_bannerPosition == 0) ? 1 : -1;
                AdBannerShown(_bannerPosition);
            }
        }

        public void BannerFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            DebugLog("Banner failed to load: " + args.Message);
            // A failed load runs the full cancel path, so listeners get AdBannerHidden even if
            // nothing was shown.
            CancelBanner();
        }

        public void BannerOpened(object sender, EventArgs args)
        {
            DebugLog("Banner opened.");
        }

        public void BannerClosed(object sender, EventArgs args)
        {
            DebugLog("Banner closed.");
        }

        public void BannerClicked(object sender, EventArgs args)
        {
            DebugLog("Banner clicked.");
        }
        #endregion
    }
}
