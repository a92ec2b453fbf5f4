/*
 * Drives app startup. LoadContent picks the UI language and starts one coroutine that gets the
 * content config from the server, or else from the cached file, or else from the bundled copy.
 * When the cached asset version is stale, the coroutine blocks on an internet dialog and a
 * download-consent dialog. It then applies the analytics flag, starts the localization and
 * asset-bundle downloads in parallel, raises OnInitialResponseReady and loads the main scene. The
 * per-stage progress fields feed InitializationProgress, and the scene loads only after that
 * reaches 1. Every step after the first reads _appContentConfig, so it must already be set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using WelsaLor.UtilityKit;
using I2.Loc;
using System.Linq;
using System.IO;
using UnityEngine.SceneManagement;
using Firebase.Analytics;
using Bravarex.MissionE.AR;

public class ContentManager : LazySingletonBehaviour<ContentManager> {

    // STATIC CONSTANTS

    private static string INITIAL_RESPONSE_URL = "http://api.contentserver.example/app/ar/v2/pro";
    private static string INITIAL_RESPONSE_FILENAME = "initialResponse.json";
    /// <summary>
    /// Set in LoadContent from Application.persistentDataPath and null until then, so no download
    /// or fallback may run before LoadContent.
    /// </summary>
    private static string INITIAL_RESPONSE_FILEPATH;
    /// <summary>
    /// The copy shipped in StreamingAssets, read only when neither the server nor the persistent
    /// cache gives a response.
    /// </summary>
    private static string INITIAL_RESPONSE_BUNDLED_FILEPATH;

    /// <summary>
    /// PlayerPrefs key holding the Version string of the last asset bundle that loaded; it is
    /// compared against the first asset's version to decide whether the dialogs are needed.
    /// </summary>
    private static string PLAYER_PREFS_CACHED_CONTENT_VERSION_KEY = "CachedContentVersion";

    /// <summary>
    /// These are I2 term keys, translated when each dialog is shown, not the text the user sees.
    /// </summary>
    private static string INTERNET_REQUIRED_ALERT_TITLE = "InternetRequired_Title";
    private static string INTERNET_REQUIRED_ALERT_DESCRIPTION = "InternetRequired_Description";
    private static string DOWNLOAD_CONSENT_ALERT_TITLE = "DownloadConsent_Title";
    private static string DOWNLOAD_CONSENT_ALERT_DESCRIPTION = "DownloadConsent_Description";
    private static string ALERT_CANCEL = "Cancel";
    private static string ALERT_SETTINGS = "Settings";
    private static string ALERT_OK = "OK";

    /// <summary>
    /// Megabyte figure shown in the dialogs while no config has loaded.
    /// </summary>
    private const float DEFAULT_ASSET_DOWNLOAD_SIZE_IN_MB = 150f;

    // SINGLETON
    public ContentManager() { }

    // EVENTS
    public event Action<AppContentModel> OnInitialResponseReady;


    // INSTANCE PROPERTIES

    public bool HasDownloadedInitialResponse {
        get {
            // True only when the device has some network and a server response was parsed in this
            // session; the cache and bundled fallbacks leave _appContentDownloaded false, so an
            // offline start counts as not downloaded.
            return Application.internetReachability != NetworkReachability.NotReachable &&
                    _appContentDownloaded;
        }
    }

    public bool IsUsingLocalNetwork {
        get {
            // False on carrier data, which is the case that triggers the download-consent dialog.
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public bool HasUpToDateCachedContent {
        get {            
            // Needs a loaded config with at least one asset, and compares only the first asset's
            // version.
            return PlayerPrefs.HasKey(PLAYER_PREFS_CACHED_CONTENT_VERSION_KEY) &&
                    PlayerPrefs.GetString(PLAYER_PREFS_CACHED_CONTENT_VERSION_KEY) == _appContentConfig.Assets[0].Version;            
        }
    }    

    public float InitializationProgress {
        get {
            // Weighted sum of the four stages, with weights adding to 1. Example: response done,
            // assets half done, localizations done and scene flag set gives 0.1 + 0.15 + 0.2 + 0.4
            // = 0.85.
            return _initialResponseProgress * 0.1f +
                   GetAssetsDownloadProgress() * 0.3f +
                   GetLocalizationsDownloadProgress() * 0.2f +
                   _sceneLoadingProgress * 0.4f;
        }
    }

    public float LoadingRatioPerSecond
    {
        get;
        private set;
    }
    public float AssetDownloadProgress
    {
        get { return GetAssetsDownloadProgress(); }
    }

    public float AssetDownloadSize
    {
        get {
            return (_appContentConfig != null) ? (float)_appContentConfig.DownloadSize : DEFAULT_ASSET_DOWNLOAD_SIZE_IN_MB;
        }
    }

    // INSTANCE FIELDS
    private float _initialResponseProgress;
    /// <summary>
    /// Set to 1 just before the wait loop rather than by real scene loading, so its 0.4 share is
    /// full as soon as the downloads have started.
    /// </summary>
    private float _sceneLoadingProgress;    
    private AppContentModel _appContentConfig;
    /// <summary>
    /// Set only by a successful server response.
    /// </summary>
    private bool _appContentDownloaded;
    /// <summary>
    /// One slot per language or asset, each from 0 to 1, created just before their coroutines
    /// start; while the array is null the progress getters return 0.
    /// </summary>
    private float[] _localizationsDownloadProgress;
    private float[] _assetsDownloadProgress;
    /// <summary>
    /// Keyed by Asset.Name and filled as each bundle finishes downloading.
    /// </summary>
    private Dictionary<string, AssetBundle> _assetBundleMap = new Dictionary<string, AssetBundle>();

    // LIFECYCLE

    public void LoadContent()
    {
        // Both paths must be set before the coroutine starts, because the first download and its
        // fallback read them.
        INITIAL_RESPONSE_FILEPATH = Path.Combine(Application.persistentDataPath, INITIAL_RESPONSE_FILENAME);
        INITIAL_RESPONSE_BUNDLED_FILEPATH = Path.Combine(Application.streamingAssetsPath, INITIAL_RESPONSE_FILENAME);


        // Set device language
        string deviceLanguage = Application.systemLanguage.ToString();

        // Unity's SystemLanguage names lack the parentheses used in the I2 language names, so the
        // two Chinese variants are renamed before lookup; every other name is passed through
        // unchanged.
        if (deviceLanguage == "ChineseSimplified") {
            deviceLanguage = "Chinese (Simplified)";
        }
        if (deviceLanguage == "ChineseTraditional") {
            deviceLanguage = "Chinese (Traditional)";
        }

        // Sets the active language before any translated dialog is built.
        LocalizationManager.CurrentLanguage = LocalizationManager.GetSupportedLanguage(deviceLanguage);

        StartCoroutine(LoadContentCoroutine());
    }

    // COROUTINES

    IEnumerator LoadContentCoroutine()
    {        
        //Requests initial response from server.
        //If its not possible use local file instead.
        yield return DownloadTextCoroutine(INITIAL_RESPONSE_URL, INITIAL_RESPONSE_FILEPATH, OnInitialResponseDownloadReceived, OnInitialResponseDownloadFailed);

        // Whichever callback ran has finished by now, so _appContentConfig is set unless the
        // server, the cache and the bundled file all failed.
        yield return new WaitForEndOfFrame();

        //Offer user to enable internet connection in case app requires it
        yield return RequireInternetAccess();

        //In case the app has not been cached with latest changes, ask the User explicitly to allow download recheiving user consent.
        yield return RequireExplicitConsentForDownload();

        // Runs after consent and before the downloads, using the flag from whichever config was
        // loaded.
        SetupAnalyticsCollection();

        //Request localizations
        DownloadLocalizations();
        yield return new WaitForEndOfFrame();


        //Request content asset
        DownloadAssets();
        yield return new WaitForEndOfFrame();

        //Notify listeners about the updated content
        if (OnInitialResponseReady != null)
            OnInitialResponseReady(_appContentConfig);

        //Wait until every content is downloaded to start main scene
        _sceneLoadingProgress = 1;
        // Reaches 1 only after every localization and asset coroutine has set its slot to 1, and
        // they do so even when they fail.
        while (this.InitializationProgress < 1) {
            yield return null;
        }

        LoadMainScene();
    }

    IEnumerator RequireInternetAccess() {

        // Blocks only when the cached bundle is stale and no server response arrived; the dialog
        // is shown once, and its Settings button only calls
        // AndroidIntentController.OpenWifiSettings.
        if (!HasUpToDateCachedContent && !HasDownloadedInitialResponse) {
            NPBinding.UI.ShowAlertDialogWithMultipleButtons(LocalizationManager.GetTranslation(INTERNET_REQUIRED_ALERT_TITLE),
                String.Format(LocalizationManager.GetTranslation(INTERNET_REQUIRED_ALERT_DESCRIPTION), this.AssetDownloadSize),
                new string[] { LocalizationManager.GetTranslation(ALERT_SETTINGS), LocalizationManager.GetTranslation(ALERT_CANCEL) }, (button) => {
                    // The callback receives the button's label, so it is compared with the
                    // translated text.
                    if (button == LocalizationManager.GetTranslation(ALERT_SETTINGS))
                    {
                        AndroidIntentController.OpenWifiSettings();
                    }
                });

            // Retries the request every frame until it succeeds, so without network the startup
            // stays here.
            while (!HasDownloadedInitialResponse) {
                yield return DownloadTextCoroutine(INITIAL_RESPONSE_URL, INITIAL_RESPONSE_FILEPATH, OnInitialResponseDownloadReceived, OnInitialResponseDownloadFailed);
                yield return new WaitForEndOfFrame();
            }    
        }

        yield return null;
    }

    IEnumerator RequireExplicitConsentForDownload() {
        if (!HasUpToDateCachedContent && !IsUsingLocalNetwork) {           

            bool downloadIsAllowed = false; 
            bool isAsking = false;
            string okTranslation = LocalizationManager.GetTranslation(ALERT_OK);
            string cancelTranslation = LocalizationManager.GetTranslation(ALERT_CANCEL);

            // Cancel asks again, since nothing can load without the download.
            while(!downloadIsAllowed) {
                // isAsking stops a second dialog from opening while one is up; the callback clears
                // it, so after Cancel the dialog opens again on the next frame.
                if (!isAsking) {
                    isAsking = true;
                    NPBinding.UI.ShowAlertDialogWithMultipleButtons(LocalizationManager.GetTranslation(DOWNLOAD_CONSENT_ALERT_TITLE),
                        String.Format(LocalizationManager.GetTranslation(DOWNLOAD_CONSENT_ALERT_DESCRIPTION), this.AssetDownloadSize),
                        new string[] { okTranslation, cancelTranslation}, (button) => {               
                            downloadIsAllowed = (button == okTranslation);
                            isAsking = false;
                        });
                }
                Debug.Log(downloadIsAllowed);
                yield return new WaitForEndOfFrame();                
            }
        }

        yield return null;
    }

    private void OnInitialResponseDownloadReceived(string jsonResponse) {
        // A server response replaces any config loaded earlier, and this is the only place
        // _appContentDownloaded becomes true.
        _appContentConfig = AppContentModel.FromJson(jsonResponse);
        _appContentDownloaded = true;
        _initialResponseProgress = 1;
    }

    /// <summary>
    /// Tries the persistent cache first, then the bundled copy; the bundled text is also written to
    /// the cache, so later offline starts read it directly.
    /// </summary>
    private void OnInitialResponseDownloadFailed() {
        //If request to server dows not succeed, resort to cached file or bundled file instead.
        string initialResponseJson = string.Empty;

        if (System.IO.File.Exists(INITIAL_RESPONSE_FILEPATH)) {
            initialResponseJson = File.ReadAllText(INITIAL_RESPONSE_FILEPATH);
        }
        else {
            // WWW is used because on Android StreamingAssets sits inside the packed application
            // archive rather than as a plain file.
            WWW www = new WWW(INITIAL_RESPONSE_BUNDLED_FILEPATH);
            while (!www.isDone);

            if (string.IsNullOrEmpty(www.error)) {
                initialResponseJson = www.text;
                File.WriteAllText(INITIAL_RESPONSE_FILEPATH, initialResponseJson);
            }
        }        
        
        // If both sources fail, the config and its progress stay as they were, which is null and 0
        // on the first call.
        if (!string.IsNullOrEmpty(initialResponseJson)) {
            _appContentConfig = AppContentModel.FromJson(initialResponseJson);
            _initialResponseProgress = 1;
        }
        else {
            Debug.LogError("Error initializing App Confing. Initial response JSON not cached neither bundled.");
        }
    }

    /// <summary>
    /// Exactly one of the two callbacks runs, and either may be null. On success the body is
    /// written to storagePath before OnCompleteSuccess, so the next offline start finds the newest
    /// response.
    /// </summary>
    IEnumerator DownloadTextCoroutine(string downloadUrl, string storagePath, Action<string> OnCompleteSuccess, Action OnCompleteFail, Dictionary<string, string> requiredHeaders = null) {       

        using (WWW www = new WWW(downloadUrl)) {
            yield return www;

            if (string.IsNullOrEmpty(www.error)) {
                File.WriteAllText(storagePath, www.text);

                if (OnCompleteSuccess != null) {
                    OnCompleteSuccess(www.text);
                }

            } else {
                Debug.LogWarningFormat("Server not reachable. status: {0}", www.error);
                if (OnCompleteFail != null) {
                    OnCompleteFail();
                }
            }
        }
    }

    public void LoadMainScene()
    {
        // MainSceneAssetIndex picks the asset whose Name is used as the scene name passed to
        // SceneManager.LoadScene.
        Asset mainAppAsset = _appContentConfig.Assets[_appContentConfig.MainSceneAssetIndex];
        StartCoroutine(LoadSceneCoroutine(mainAppAsset.Name));        
    }

    IEnumerator LoadSceneCoroutine(string sceneName)
    {
        // LoadScene itself is synchronous; the coroutine only adds one frame.
        SceneManager.LoadScene(sceneName);
        yield return null;
    }

    private void DownloadAssets()
    {
        // Sized before any coroutine starts, so every index is valid when its coroutine writes to
        // it.
        _assetsDownloadProgress = new float[_appContentConfig.Assets.Length];
        for (int i = 0; i < _appContentConfig.Assets.Length; i++)
        {
            StartCoroutine(DownloadAssetCoroutine(_appContentConfig.Assets[i], i));
        }
    }

    private float GetAssetsDownloadProgress()
    {
        if (_assetsDownloadProgress == null || _assetsDownloadProgress.Length < 1)
            return 0;

        float overalProgress = 0;
        for (int i = 0; i < _assetsDownloadProgress.Length; i++)
        {
            overalProgress += _assetsDownloadProgress[i];
        }
        // Mean of the slots; for example [1, 0.5, 0] gives 0.5.
        return overalProgress / _assetsDownloadProgress.Length;
    }

    private IEnumerator DownloadAssetCoroutine(Asset asset, int progressUpdateIndex)
    {
        // LoadFromCacheOrDownload needs Unity's cache system to be ready.
        while(!Caching.ready) {
            yield return null;
        }

        // On iOS every "Android" in the URL becomes "iOS", and the new value is assigned back to
        // the Asset's Url.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            asset.Url = asset.Url.Replace("Android", "iOS");

        // Version must parse as an integer or int.Parse throws; with the same URL and version the
        // bundle comes from Unity's cache instead of the network.
        using (WWW www = WWW.LoadFromCacheOrDownload(asset.Url, int.Parse(asset.Version)))
        {
            while (!www.isDone)
            {                
                _assetsDownloadProgress[progressUpdateIndex] = www.progress;
                yield return null;
            }

            if(www.error == null)
            {                
                _assetBundleMap.Add(asset.Name, www.assetBundle);
                // Each successful asset writes its own version, so the stored value belongs to
                // whichever asset finished last.
                PlayerPrefs.SetString(PLAYER_PREFS_CACHED_CONTENT_VERSION_KEY, asset.Version);
                PlayerPrefs.Save();
            }
            else
            {
                Debug.LogWarningFormat("Server not reachable. Response: {0}", www.error);
            }
        }
        // Set to 1 even after an error, so InitializationProgress can still reach 1.
        _assetsDownloadProgress[progressUpdateIndex] = 1;
    }

    private void DownloadLocalizations()
    {
        _localizationsDownloadProgress = new float[_appContentConfig.Languages.Length];

        for (int i = 0; i < _appContentConfig.Languages.Length; i++)
        {
            // Declared inside the loop so that each lambda captures its own Language instead of a
            // shared loop variable.
            Language currentLanguage = _appContentConfig.Languages[i];
            // No failure callback is passed, so a language that fails adds no terms.
            StartCoroutine(DownloadLocalizationCoroutine(currentLanguage, (jsonContent) => {
                    ImportLanguage(currentLanguage, jsonContent);
                }, null, i)
            );
        }
    }

    private float GetLocalizationsDownloadProgress()
    {
        if (_localizationsDownloadProgress == null || _localizationsDownloadProgress.Length < 1)
            return 0;

        float overalProgress = 0;
        for (int i = 0; i < _localizationsDownloadProgress.Length; i++)
        {
            overalProgress += _localizationsDownloadProgress[i];
        }
        return overalProgress / _localizationsDownloadProgress.Length;
    }


    IEnumerator DownloadLocalizationCoroutine(Language language, Action<string> OnCompleteSuccess, Action OnCompleteFail, int progressUpdateIndex)
    {           
        // The server-provided locale becomes a file name: "en" gives en.json, with its version in
        // en.json.meta.
        string persistentPath = Path.Combine(Application.persistentDataPath, language.Locale + ".json");

        // Rejects any locale whose path resolves outside persistentDataPath, such as one
        // containing "../", and still marks its slot done.
        if (!IsInsideFolder(persistentPath, Application.persistentDataPath)) {
            Debug.LogWarningFormat("Invalid locale: {0}", language.Locale);
            if (OnCompleteFail != null)
                OnCompleteFail();
            _localizationsDownloadProgress[progressUpdateIndex] = 1;
            yield break;
        }

        //check if locale is updated
        bool requireRefresh = true;

        // With no .meta file there is no known version, so requireRefresh stays true and the file
        // is downloaded.
        if (System.IO.File.Exists(persistentPath + ".meta")) {
            String localContentVersion = File.ReadAllText(persistentPath + ".meta");
            requireRefresh = language.Version != localContentVersion;
        }

        if(requireRefresh) {
            using (WWW www = new WWW(language.Url)) {

                while (!www.isDone) {
                    _localizationsDownloadProgress[progressUpdateIndex] = www.progress;
                    yield return null;
                }

                if (www.error == null) {
                    //Save file in persistent memory
                    File.WriteAllText(persistentPath, www.text);
                    // Written after the JSON, so a .meta version is only saved once its file has
                    // been saved.
                    File.WriteAllText(persistentPath + ".meta", language.Version);

                    if (OnCompleteSuccess != null)
                        OnCompleteSuccess(www.text);
                }
                else {
                    Debug.LogWarningFormat("Server not reachable. Response: {0}", www.error);
                    if (OnCompleteFail != null)
                        OnCompleteFail();
                }
            }
        } else if (System.IO.File.Exists (persistentPath)) {
            // If the .meta file exists but the JSON does not, neither branch calls back and only
            // the progress slot is set.
            string cachedContent = File.ReadAllText(persistentPath);

            if (OnCompleteSuccess != null)
                OnCompleteSuccess(cachedContent);
        }

        _localizationsDownloadProgress[progressUpdateIndex] = 1;
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        // The trailing separator stops a sibling folder whose name extends the folder's name from
        // matching by prefix; the ordinal comparison is case-sensitive.
        string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.Ordinal);
    }

    private void ImportLanguage(Language translationLanguage, string jsonContent)
    {
        // Terms for every language go into this first source.
        LanguageSource source = LocalizationManager.Sources[0];

        // Turns the locale code into the language name that the source indexes by.
        string languageName = LocalizationManager.GetLanguageFromCode(translationLanguage.Locale);

        var jsonDict = SimpleJSON.JSON.Parse(jsonContent);
        // Each top-level key is taken as a term name, and its value as that term's translation for
        // this language.
        foreach (var kvp in jsonDict)
        {
            this.ImportLocalizationTerm(kvp.Key, languageName, kvp.Value); 
        }
        // Rebuilds the lookup once after all terms have been added, not once per term.
        source.UpdateDictionary(false);
    }

    void ImportLocalizationTerm(string termName, string language, string translation)
    {
        LanguageSource source = LocalizationManager.Sources[0];
        TermData termData = source.AddTerm(termName, eTermType.Text, true);

        // The term's Languages array is indexed by language position, so a language seen for the
        // first time is added and its index read again.
        int langIdx = source.GetLanguageIndex(language, false);
        if (langIdx < 0)
        {
            //Add Language
            source.AddLanguage(language, GoogleLanguages.GetLanguageCode(language));
            langIdx = source.GetLanguageIndex(language, false);
        }

        termData.Languages[langIdx] = translation;
    }

    void SetupAnalyticsCollection() {
        // The loaded config decides whether Firebase Analytics collects data.
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(_appContentConfig.AnalyticsCollectionEnabled);
        Debug.LogFormat("FIREBASE ANALYTICS COLLECTION ENABLED: {0}", _appContentConfig.AnalyticsCollectionEnabled);
    }
}
