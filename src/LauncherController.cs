/*
 * Runs the launch sequence. It reads localized texts, keeps the screen awake and switches
 * resolution behind a black screen. Start then either shows a low-memory alert or starts content
 * loading. In every branch the splash coroutine runs, driving the logo material's _BlendValue from
 * ContentManager's InitializationProgress until that reaches 1. When ContentManager reports its
 * initial response, a handler decides whether a download is needed and, if so, fades in a progress
 * text that the splash loop keeps updating.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using WelsaLor.UtilityKit;
using Bravarex.MissionE.AR;
using VoxelBusters.NativePlugins;

public class LauncherController : MonoBehaviour
{
	[Header("Splash")]
	[SerializeField] private BaseUIScreen _splashScreen = default;
	[SerializeField] private Image _loadingLogo = default;

	[SerializeField] private Text _loadingText = default;
	[Header("Preloading")]
	[SerializeField] GameObject _preloadingBlackScreen = default;
	// ********* Memory Alert *********
	[SerializeField, I2.Loc.TermsPopup]
	private string _titleMemoryAlertTerm = default;
	[SerializeField, I2.Loc.TermsPopup]
	private string _descriptionMemoryAlertTerm = default;
	[SerializeField, I2.Loc.TermsPopup]
	private string _cancelMemoryAlertTerm = default;
	[SerializeField, I2.Loc.TermsPopup]
	private string _settingsMemoryAlertTerm = default;
	[Header("Content Progress Text")]
	[SerializeField, I2.Loc.TermsPopup]
	private string _downloadFormatTerm = default;
	/// <summary>
	/// Translations are looked up once in Awake, so these cached strings keep the language active
	/// at that time.
	/// </summary>
	private string _downloadFormatTranslation;
	[SerializeField, I2.Loc.TermsPopup]
	private string _loadingFormatTerm = default;
	private string _loadingFormatTranslation;
	[Header("ARKit Requirement")]
	[SerializeField, I2.Loc.TermsPopup]
	private string _titleARKitAlertTerm = default;
	[SerializeField, I2.Loc.TermsPopup]
	private string _descriptionARKitAlertTerm = default;
	[SerializeField, I2.Loc.TermsPopup]
	private string _buttonARKitAlertTerm = default;

	/// <summary>
	/// Holds the cancel and settings labels in that order; MemoryAlertClosed recognizes the
	/// settings button by comparing against index 1.
	/// </summary>
	private string[] _alertButtons;
	private float _downloadSize;

	private bool _isDownloadingContent = false;

	#region MonoBehaviour

	protected void Awake()
	{
		// Setup Memory alert (Memory alert can be displayed on other screens, but is always initialized).
		_alertButtons = new string[] { I2.Loc.LocalizationManager.GetTranslation(_cancelMemoryAlertTerm), I2.Loc.LocalizationManager.GetTranslation(_settingsMemoryAlertTerm) };

		// Setup download format translation
		_downloadFormatTranslation = I2.Loc.LocalizationManager.GetTranslation(_downloadFormatTerm);
		_loadingFormatTranslation = I2.Loc.LocalizationManager.GetTranslation(_loadingFormatTerm);

		// Oninitialization hide everything
		_loadingText.gameObject.SetActive(false);

		// Setup sleep setting and startup resolution (otherwise device might be in an invalid state)
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Started here so the black screen is already shown before Start runs.
		StartCoroutine(ScreenResolutionSwitching());
	}

	protected void Start()
	{
		// Checks regarding memory alert
		if (SystemInfo.systemMemorySize < 300)
		{
			NPBinding.UI.ShowAlertDialogWithMultipleButtons(I2.Loc.LocalizationManager.GetTranslation(_titleMemoryAlertTerm), I2.Loc.LocalizationManager.GetTranslation(_descriptionMemoryAlertTerm), _alertButtons, MemoryAlertClosed);
		}
		// Checks regarding ArKit
		else if (IsSupportedARKit() == false)
		{
			NPBinding.UI.ShowAlertDialogWithSingleButton(I2.Loc.LocalizationManager.GetTranslation(_titleARKitAlertTerm), I2.Loc.LocalizationManager.GetTranslation(_descriptionARKitAlertTerm), I2.Loc.LocalizationManager.GetTranslation(_buttonARKitAlertTerm), ARKitAlertClosed);
		}
		else
		{
			// Preload initial app data like splash content
			ContentManager.Instance.LoadContent();
			ContentManager.Instance.OnInitialResponseReady += OnContentManagerInitialResponseReady;
		}

		// Prepare splash screen
		var loadingMaterial = _loadingLogo.material;
		// Runs in all three branches of the check above.
		StartCoroutine(SplashSceneLoadingMaterial(loadingMaterial));
	}

	/// <summary>
	/// Chains the resolution switch and the splash, each finishing before the next starts.
	/// </summary>
	private IEnumerator Launching()
	{
		// Process Screen resolution swapping for performance increase
		yield return ScreenResolutionSwitching();

		var loadingMaterial = _loadingLogo.material;

		// Process splashScreen
		yield return SplashSceneLoadingMaterial(loadingMaterial);
	}
	#endregion

	#region Change Resolution
	private IEnumerator ScreenResolutionSwitching()
	{
		_preloadingBlackScreen.gameObject.SetActive(true);

		DeviceUtility.ChangeResolutionForPerformance(1080);
		// Three end-of-frame waits keep the black screen visible for three frames after the
		// resolution call.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		_preloadingBlackScreen.gameObject.SetActive(false);
	}
	#endregion

	#region CoRoutines

	/// <summary>
	/// Lerps the logo fill from its current amount to amountTarget over time seconds: from 0.2 to 1
	/// over 2 s, the fill is 0.6 after 1 s. If time is 0 or less, the loop is skipped.
	/// </summary>
	private IEnumerator FakeProgress(float amountTarget, float time)
	{
		float accumTime = 0f;
		float sourceAmount = _loadingLogo.fillAmount;

		while (accumTime < time)
		{
			_loadingLogo.fillAmount = Mathf.Lerp(sourceAmount, amountTarget, accumTime / time);
			accumTime += Time.deltaTime;
			yield return null;
		}

		// Snaps to the exact target, because the last loop step stops short of it.
		_loadingLogo.fillAmount = amountTarget;
		yield return null;
	}

	private IEnumerator SplashSceneLoadingMaterial(Material material)
	{
		// Start splash screen -> can show up after a while
		StartCoroutine(_splashScreen.Show());

		// Show full black screen at splash
		material.SetFloat("_BlendValue", 0.0f);

		// Polls once per frame; the loop exits only when progress reaches 1.
		while (ContentManager.Instance.InitializationProgress < 1.0f)
		{
			material.SetFloat("_BlendValue", ContentManager.Instance.InitializationProgress);

			// The text is active only after the initial response found that a download was needed.
			if (_loadingText.isActiveAndEnabled)
			{
				SetLoadingText(ContentManager.Instance.InitializationProgress, _isDownloadingContent);
			}

			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();
	}
	#endregion

	#region Callbacks
	private void MemoryAlertClosed(string buttonPressed)
	{
		// Matches by label text, so the result depends on the translated settings label.
		if (buttonPressed == _alertButtons[1])
		{
			AndroidIntentController.OpenStorageSettings();
		}
	}

	private void ARKitAlertClosed(string buttonPressed)
	{
		_loadingText.gameObject.SetActive(true);
		_loadingText.text = I2.Loc.LocalizationManager.GetTranslation(_titleARKitAlertTerm);
	}

	private void OnContentManagerInitialResponseReady(AppContentModel initialResponseModel)
	{
		// Unsubscribes first so this handler runs only once.
		ContentManager.Instance.OnInitialResponseReady -= OnContentManagerInitialResponseReady;

		// A download is needed when the cached content is not up to date.
		_isDownloadingContent = ContentManager.Instance.HasUpToDateCachedContent == false;
		_downloadSize = ContentManager.Instance.AssetDownloadSize;

		// Only show progress text when download is required, otherwise it creates unnecessary waiting experience for the user.
		if (_isDownloadingContent)
		{
			_loadingText.gameObject.SetActive(_isDownloadingContent);
			SetLoadingText(ContentManager.Instance.InitializationProgress, _isDownloadingContent);
			// Fades the text in from fully transparent to opaque over 0.4 seconds.
			LeanTween.alpha(_loadingText.rectTransform, 1.0f, 0.4f).setFrom(0.0f);
		}
	}
	#endregion

	#region Internal

	private void SetLoadingText(float value, bool isDownloading)
	{
		// Only show when downloading
		if (isDownloading)
		{
			// Shows the downloaded part and the total: value 0.5 with _downloadSize 120.7 gives
			// "60.35" and 120, placed into the translated format string.
			_loadingText.text = string.Format(_downloadFormatTranslation, (value * _downloadSize).ToString("0.00"), Mathf.FloorToInt(_downloadSize));
		}
	}
	private bool IsSupportedARKit()
	{
		return true;
	}
	#endregion
}
