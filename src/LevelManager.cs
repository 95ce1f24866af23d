/*
 * Tracks which scene-based areas are unlocked, shows their selector buttons, and runs a fading
 * loading screen when the player switches areas. It also logs timestamped focus changes for every
 * unlocked area, which CalulateEarnings later splits into active and idle seconds. Unlock flags
 * are stored in PlayerPrefs under keys built from the list index. Focus logs and leftover
 * hypermode time go to a file through SaveDataUtility. FocusChanged and CalulateEarnings rely on
 * levelSaveData, which Start creates or loads. A switch goes LevelButtonPressed, then
 * DelayedSceneLoad, then SceneLoaded, which hides the screen and reports focus regained to
 * GameController.
 */
using DG.Tweening;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

/// <summary>
/// Configuration for one area, set in the inspector, plus the runtime flags unlocked and
/// hasBeenClicked. Its position in levelSettings matters, because Save and Load key unlock flags by
/// index.
/// </summary>
[Serializable]
public class LevelSetting
{
	public string sceneName;
	public bool unlocked;
	public Button button;

	public Color loadingScreenColor;
	public Sprite loadingScreenIcon;
	public GameObject NotificationIcon;
	public String loadingScreenText;
	public String analyticsName;
	/// <summary>
	/// Set by a button press and cleared when a notification timer elapses; UpdateButtons shows the
	/// icon while it is false. Save never writes it.
	/// </summary>
	public bool hasBeenClicked = false;
	public NotificationReason notificationReason = NotificationReason.None;
	public enum NotificationReason
	{
		HypermodeFinished,
		None
	}
}

/// <summary>
/// Keyed by scene name; each entry holds timestamped focus records and leftover hypermode seconds.
/// </summary>
[Serializable]
public class LevelSaveData
{
	public DictionaryOfStringAndDataList levelData;
}

public class LevelManager : MonoBehaviour
{
	public List<LevelSetting> levelSettings;

	/// <summary>
	/// Index into levelSettings; it starts at 0, so the first entry counts as current until a
	/// button press changes it.
	/// </summary>
	int currentLevel;

	public bool ExtraLevelsEnabled = false;
	/// <summary>
	/// A full key is the prefix plus the list index, e.g. "UnlockedLevel_2" for the third entry.
	/// Reordering levelSettings changes which area a stored flag unlocks.
	/// </summary>
	private string levelUnlockedPrefix = "UnlockedLevel_";
	private string hasBeenClickedPrefix = "hasBeenClicked_";
	private string saveExistsKey = "LevelManagerSaveExistsKey";
	private string levelDataExistsKey = "LevelManagerlevelDataExistsKey";


	public CanvasGroup loadingScreenGroup;
	public Image LoadingScreenBackground;
	public Image LoadingScreenIcon;
	public TextMeshProUGUI loadingText;

	public static LevelManager Instance;

	/// <summary>
	/// Scene names seen since the dictionary was last created; it is null until Start runs.
	/// </summary>
	private Dictionary<string, bool> levelsVisited;

	public bool DebugActivateAllAreas;
	private bool isLoading = false;

	public float fadeDelayHypermode = 0.6f;
	public float fadeDelay = 0.15f;
	public float fadeTime = 0.5f;

	private LevelSaveData levelSaveData;
	/// <summary>
	/// Start prefixes this with Application.persistentDataPath to check that the file exists;
	/// SaveDataUtility receives it unchanged.
	/// </summary>
	private string savePath = "/LevelData";
	private DateTime unfocusTime;
	/// <summary>
	/// Last focus state passed to FocusChanged. It starts false, so the first focus-true event is
	/// recorded and repeated states are filtered out.
	/// </summary>
	private bool lastFocus;

	/// <summary>
	/// At most one indicator coroutine per level index, so a new timer can stop the old one first.
	/// </summary>
	private Dictionary<int, Coroutine> crateDropRoutines = new Dictionary<int, Coroutine>();

	int timeLimit = 5;

	/// <summary>
	/// A second copy destroys itself before it touches the loading screen, so Instance always
	/// points to the first one.
	/// </summary>
	void Awake()
	{
		unfocusTime = UnbiasedTime.Instance.Now();
		if (Instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		Instance = this;
		LoadingScreenBackground.gameObject.SetActive(false);
	}

	private void ResetActiveEarnings()
	{
		levelsVisited = new Dictionary<string, bool>(levelSettings.Count);
	}

	/// <summary>
	/// Returns false the first time a scene name is passed and records it, then true on every later
	/// call until the dictionary is recreated.
	/// </summary>
	public bool IdleOrActiveEarnings(string sceneName)
	{
		if (levelsVisited.ContainsKey(sceneName))
		{
			return true;
		}
		levelsVisited.Add(sceneName, true);
		return false;
	}

	/// <summary>
	/// Add throws if two settings share a sceneName.
	/// </summary>
	private void InitializeLevelSaveData()
	{
		Debug.Log("Earnings:InitializeLevelSaveData!");
		levelSaveData = new LevelSaveData();
		levelSaveData.levelData = new DictionaryOfStringAndDataList();

		foreach (var setting in levelSettings)
		{
			levelSaveData.levelData.Add(setting.sceneName, new LevelDataCollection());
			Debug.Log("Earnings:Initialize data for scene:" + setting.sceneName);
		}
	}

	/// <summary>
	/// Adds a record to every unlocked area's list, not only the active one. On focus loss it also
	/// stores the active scene's remaining hypermode, with negatives clamped to 0, and writes the
	/// file. The active scene name must already be a key.
	/// </summary>
	private void FocusChanged(bool focus)
	{
		foreach (var scene in levelSaveData.levelData.Keys)
		{
			if (GetLevelSettingByName(scene).unlocked)
			{
				levelSaveData.levelData[scene].list.Add(new LevelData(UnbiasedTime.Instance.Now().ToBinary(), focus));
			}
		}

		if (!focus)
		{
			var keyString = SceneManager.GetActiveScene().name;
			// save the time left of hyper mode
			levelSaveData.levelData[keyString].hyperModeLeft = CM_AdController.Instance.currHypermodeDuration <= 0 ? 0 : CM_AdController.Instance.currHypermodeDuration;
			SaveLevelData();
		}
	}

	private void SaveLevelData()
	{
		SaveDataUtility.Save(savePath, levelSaveData);
	}

	private void LoadLevelData()
	{
		Debug.Log("Earnings:LoadLevelData!");
		levelSaveData = SaveDataUtility.Load<LevelSaveData>(savePath);

		foreach (var scene in levelSaveData.levelData.Keys)
		{
			var debugString = "Earnings:Data from scene:" + scene;
			foreach (var data in levelSaveData.levelData[scene].list)
			{
				debugString += "\nDate:" + DateTime.FromBinary(data.dateTimeString).ToString("MM\\/dd HH:mm:ss") + " focus:" + data.focus;
			}
			Debug.Log(debugString);
		}
		// Adds empty lists for configured scenes that are missing from the file, so later lookups
		// by scene name find a key.
		foreach (var setting in levelSettings)
		{
			if (!levelSaveData.levelData.ContainsKey(setting.sceneName)) // if the player has gotten a car from this branch after starting the game, we need to create a new list for this area
			{
				levelSaveData.levelData.Add(setting.sceneName, new LevelDataCollection());
			}
		}
	}

	/// <summary>
	/// Walks consecutive record pairs. A focus-then-unfocus gap counts as active. Any other gap
	/// counts as idle if it is 3 minutes or more, otherwise as active. Example: focus 10:00,
	/// unfocus 10:05, focus 10:25 gives 300 active and 1200 idle seconds. The scene's collection is
	/// then replaced, which also resets hyperModeLeft, so each span counts once. Nothing is written
	/// to disk here.
	/// </summary>
	public Earnings CalulateEarnings(string sceneName)
	{
		Earnings earnings = new Earnings();

		LevelDataCollection data = levelSaveData.levelData[sceneName];

		LevelData lastData = null;
		earnings.hyperModeTime = data.hyperModeLeft;

		foreach (var levelData in data.list)
		{
			if (lastData == null)
			{
				lastData = levelData;
			}
			else
			{
				var timeDifference = DateTime.FromBinary(levelData.dateTimeString) - DateTime.FromBinary(lastData.dateTimeString);
				Debug.Log("Earnings:Scene:" + sceneName + " LevelData date1:" + DateTime.FromBinary(lastData.dateTimeString).ToString("MM\\/dd HH:mm:ss") + " focus:" + lastData.focus + " date2:" + DateTime.FromBinary(levelData.dateTimeString).ToString("MM\\/dd HH:mm:ss") + " focus:" + levelData.focus + " totalSeconds:" + timeDifference.TotalSeconds);
				if (lastData.focus && !levelData.focus)
				{
					earnings.totalActiveSeconds += timeDifference.TotalSeconds;
				}
				else
				{
					if (timeDifference.TotalMinutes >= 3)
					{
						earnings.totalIdleSeconds += timeDifference.TotalSeconds;
					}
					else
					{
						earnings.totalActiveSeconds += timeDifference.TotalSeconds;
					}

				}
				lastData = levelData;
			}
		}

		levelSaveData.levelData[sceneName] = new LevelDataCollection();
		return earnings;
	}

	// Use this for initialization
	public void Start()
	{
		ExtraLevelsEnabled = true;
		if (!ExtraLevelsEnabled)
		{
			DisableExtraLevels();
			return;
		}

		// Without a prior Save, the inspector's unlocked values are kept.
		if (PlayerPrefs.HasKey(saveExistsKey))
		{
			Load();
		}
		UpdateButtons();
		// FirstSceneLoad removes itself on the next scene load, so it fires once.
		SceneManager.sceneLoaded += FirstSceneLoad;


		levelsVisited = new Dictionary<string, bool>(levelSettings.Count);

		// Both the PlayerPrefs marker and the file must exist. Otherwise fresh data is built and
		// the marker is set, but the file is not written until the next focus loss.
		if (PlayerPrefs.HasKey(levelDataExistsKey) && System.IO.File.Exists(Application.persistentDataPath + savePath))
		{
			LoadLevelData();
		}
		else
		{
			InitializeLevelSaveData();
			PlayerPrefs.SetInt(levelDataExistsKey, 1);
		}
	}

	public bool ExtraLevelsActive
	{
		get
		{
			return ExtraLevelsEnabled;
		}
	}

	public string GetAnalyticsName()
	{
		return levelSettings[currentLevel].analyticsName;
	}

	/// <summary>
	/// Starts the alpha at 0 when fading in or 1 when fading out. Only fade-outs wait first:
	/// hypermodeDelay while hypermode runs, otherwise delay. Alpha then ramps linearly with scaled
	/// deltaTime. Example: time 0.5 and deltaTime 0.1 take a fade-out through 0.8, 0.6 and so on.
	/// </summary>
	IEnumerator FadeScreen(bool FadeIn, float time, float delay, float hypermodeDelay, bool disableOnEnd)
	{
		float t = 0;

		if (FadeIn)
		{
			loadingScreenGroup.alpha = t / time;
		}
		else
		{
			loadingScreenGroup.alpha = 1.0f - t / time;
		}

		if (!FadeIn && CM_AdController.Instance != null && CM_AdController.Instance.currHypermodeDuration > 0)
		{
			yield return new WaitForSeconds(hypermodeDelay);
		}
		else if (!FadeIn)
		{
			yield return new WaitForSeconds(delay);
		}

		while (t < time)
		{
			t += Time.deltaTime;

			if (FadeIn)
			{
				loadingScreenGroup.alpha = t / time;
			}
			else
			{
				loadingScreenGroup.alpha = 1.0f - (t / time);
			}

			yield return null;
		}

		if (disableOnEnd)
			LoadingScreenBackground.gameObject.SetActive(false);
	}

	void DisableExtraLevels()
	{
		foreach (var levelSetting in levelSettings)
		{
			Destroy(levelSetting.button.gameObject);
		}
	}

	/// <summary>
	/// Writes a key only for unlocked indices and never deletes one. Load checks HasKey, so a saved
	/// unlock persists.
	/// </summary>
	void Save()
	{
		int id = 0;
		foreach (var levelSetting in levelSettings)
		{
			if (levelSetting.unlocked)
			{
				PlayerPrefs.SetInt(levelUnlockedPrefix + id, 1);
			}
			id++;
		}
		PlayerPrefs.SetInt(saveExistsKey, 1);
	}

	void Load()
	{
		int id = 0;
		foreach (var levelSetting in levelSettings)
		{
			levelSetting.unlocked = PlayerPrefs.HasKey(levelUnlockedPrefix + id);
			id++;
		}
	}

	void DebugMethod()
	{
		foreach (var levelSetting in levelSettings)
		{
			levelSetting.unlocked = true;
		}
		UpdateButtons();
	}

	public void AnimateButtons(int oldButton, int newButton)
	{
		if (!ExtraLevelsEnabled) return;
		levelSettings[oldButton].button.GetComponent<DOTweenAnimation>().DOPlayBackwards();
		levelSettings[newButton].button.GetComponent<DOTweenAnimation>().DORestart();

	}

	/// <summary>
	/// Ignored while a load is running; pressing the current area only clears its notification.
	/// SetIndicatorTimers runs while currentLevel still holds the area being left.
	/// OnApplicationFocus(false) then records focus loss before the scene changes.
	/// </summary>
	public void LevelButtonPressed(int level)
	{
		if (!ExtraLevelsEnabled) return;
		if (isLoading) return;
		if (!levelSettings[level].hasBeenClicked)
		{
			levelSettings[level].hasBeenClicked = true;
			levelSettings[level].NotificationIcon.SetActive(false);
		}
		if (level != currentLevel)
		{
			SetIndicatorTimers(level);
			AnimateButtons(currentLevel, level);
			StartCoroutine(DelayedSceneLoad(level, 0.7f));
			OnApplicationFocus(false);

			isLoading = true;
			currentLevel = level;
			ShowLoadingScreen(levelSettings[level]);
		}
	}

	/// <summary>
	/// This method computes when to show a notification indicator for the current level
	/// </summary>
	/// <param name="level"></param>
	private void SetIndicatorTimers(int level)
	{
		// if there is a running timer - stop it here, because we reset/redo it afterwards
		if (crateDropRoutines.ContainsKey(level))
		{
			StopCoroutine(crateDropRoutines[level]);
			crateDropRoutines.Remove(level);
		}

		// -------------------------------------
		// - FIND CRATE FREQUENCY
		// -------------------------------------
		RandomRewardController rrc = FindObjectOfType<RandomRewardController>();
		if (rrc != null)
		{
			// Example: 2 open spots with frequency 1.5 give 2 × 1.5 × 60 = 180.
			float timeBetweenCrates = ParkingController.Instance.GetAmountOfOpenSpots() * rrc.GetCrateSpawnFrequency() * 60;
			levelSettings[currentLevel].notificationReason = LevelSetting.NotificationReason.None;

			// Whichever is shorter wins, crate time or remaining hypermode. Hypermode also wins
			// when crate time is 0. When hypermode's time is chosen, the reason becomes
			// HypermodeFinished; for example, 180 against 45 gives 45.
			if (CM_AdController.Instance.currHypermodeDuration > 0)
			{
				// check which is faster - crate spawning or hypermode ending
				if (timeBetweenCrates == 0)
				{
					timeBetweenCrates = CM_AdController.Instance.currHypermodeDuration;
				}
				else
				{
					timeBetweenCrates = Mathf.Min(CM_AdController.Instance.currHypermodeDuration, timeBetweenCrates);
				}
				if (timeBetweenCrates.Equals(CM_AdController.Instance.currHypermodeDuration))
				{
					levelSettings[currentLevel].notificationReason = LevelSetting.NotificationReason.HypermodeFinished;
				}
			}

			// A zero or negative time starts no timer.
			if (timeBetweenCrates > 0)
			{
				// let level show indicator notification after timer is run out  
				crateDropRoutines.Add(currentLevel, StartCoroutine(EnableIndicatorAfterTime(timeBetweenCrates, currentLevel)));
			}
		}
	}

	/// <summary>
	/// This method waits for the given time and then shows a notification indicator for the given levelID
	/// </summary>
	/// <param name="waitTime"></param>
	/// <param name="id"></param>
	/// <returns></returns>
	IEnumerator EnableIndicatorAfterTime(float waitTime, int id)
	{
		// Real time, so Time.timeScale does not stretch the wait.
		yield return new WaitForSecondsRealtime(waitTime);
		levelSettings[id].hasBeenClicked = false;
		levelSettings[id].NotificationIcon.SetActive(true);
	}

	/// <summary>
	/// Reports focus gained to GameController on the first scene load after Start.
	/// </summary>
	void FirstSceneLoad(Scene scene, LoadSceneMode mode)
	{
		SceneManager.sceneLoaded -= FirstSceneLoad;
		GameController.Instance.OnApplicationFocus(true);
	}

	/// <summary>
	/// The scaled delay lets the fade-in run first. SceneLoaded is subscribed before LoadScene so
	/// it catches this load, and DataController saves before the scene is replaced.
	/// </summary>
	IEnumerator DelayedSceneLoad(int level, float delay)
	{
		yield return new WaitForSeconds(delay);
		SceneManager.sceneLoaded += SceneLoaded;
		DataController.Instance.Save();
		SceneManager.LoadScene(levelSettings[level].sceneName);
	}


	/// <summary>
	/// Clearing isLoading allows the next button press.
	/// </summary>
	void SceneLoaded(Scene scene, LoadSceneMode mode)
	{

		Debug.Log("加载场景:" + scene);
		SceneManager.sceneLoaded -= SceneLoaded;

		isLoading = false;
		HideLoadingScreen();

		GameController.Instance.OnApplicationFocus(true);
	}

	void ShowLoadingScreen(LevelSetting levelSetting)
	{
		LoadingScreenBackground.color = levelSetting.loadingScreenColor;
		LoadingScreenIcon.sprite = levelSetting.loadingScreenIcon;
		LoadingScreenBackground.gameObject.SetActive(true);
		StartCoroutine(FadeScreen(true, fadeTime, fadeDelay, fadeDelayHypermode, false));
	}

	void HideLoadingScreen()
	{
		Debug.Log("影藏加载场景!!!!!!!!!!!!!!!");
		// Zeroes only the background's own alpha; the icon stays visible until the group fade-out
		// finishes.
		var cachedColor = LoadingScreenBackground.color;
		LoadingScreenBackground.color = new Color(cachedColor.r, cachedColor.g, cachedColor.b, 0);

		StartCoroutine(FadeScreen(false, fadeTime, fadeDelay, fadeDelayHypermode, true));
	}

	/// <summary>
	/// Uses the first area's look and hides on the next scene load. Its fade passes fadeDelay for
	/// both delays, so hypermode does not lengthen it.
	/// </summary>
	void ShowInitialLoadingScreen()
	{
		LoadingScreenBackground.color = levelSettings[0].loadingScreenColor;
		LoadingScreenIcon.sprite = levelSettings[0].loadingScreenIcon;
		LoadingScreenBackground.gameObject.SetActive(true);
		SceneManager.sceneLoaded += HideInitialLoadingScreen;
	}

	void HideInitialLoadingScreen(Scene scene, LoadSceneMode _mode)
	{
		SceneManager.sceneLoaded -= HideInitialLoadingScreen;
		var cachedColor = LoadingScreenBackground.color;
		LoadingScreenBackground.color = new Color(cachedColor.r, cachedColor.g, cachedColor.b, 0);
		StartCoroutine(FadeScreen(false, fadeTime, fadeDelay, fadeDelay, true));
	}


	/// <summary>
	/// Unlocks the entry after the scene GameController lives in, in list order, once
	/// HighestCarLevelUnlock reaches unlockCarLevel. If the scene is not in the list, IndexOf
	/// returns -1 and entry 0 is checked. Nothing is saved here.
	/// </summary>
	public void UpdateUnlockRequirements()
	{
		if (!ExtraLevelsEnabled) return;
		LevelSetting currentLevelSetting = GetLevelSettingByName(GameController.Instance.gameObject.scene.name);
		int nextLevelIndex = levelSettings.IndexOf(currentLevelSetting) + 1;

		if (nextLevelIndex < levelSettings.Count)
		{
			currentLevelSetting = levelSettings[nextLevelIndex];


			if (GameController.Instance.HighestCarLevelUnlock >= GameController.Instance.unlockCarLevel)
			{
				if (!currentLevelSetting.unlocked)
				{
					currentLevelSetting.unlocked = true;
				}
			}
		}
		UpdateButtons();
	}

	/// <summary>
	/// Buttons appear only when at least two areas are unlocked. Icons turn on for every setting
	/// whose hasBeenClicked is false.
	/// </summary>
	void UpdateButtons()
	{
		DisableAllButtons();
		int numberOfUnlockedButtons = 0;

		foreach (var levelSetting in levelSettings)
		{
			if (levelSetting.unlocked)
			{
				numberOfUnlockedButtons++;
			}
		}

		if (numberOfUnlockedButtons > 1)
		{
			foreach (var levelSetting in levelSettings)
			{
				levelSetting.button.gameObject.SetActive(levelSetting.unlocked);
				if (!levelSetting.hasBeenClicked)
				{
					levelSetting.NotificationIcon.SetActive(true);
				}
			}
		}
	}

	void DisableAllButtons()
	{
		foreach (var levelSetting in levelSettings)
		{
			levelSetting.button.gameObject.SetActive(false);
			levelSetting.NotificationIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the first match, or null if none.
	/// </summary>
	public LevelSetting GetLevelSettingByName(string name)
	{
		foreach (var levelSetting in levelSettings)
		{
			if (levelSetting.sceneName == name)
				return levelSetting;
		}
		return null;
	}

	LevelSetting GetLevelSettingById(int id)
	{
		if (id >= 0 && id < levelSettings.Count)
		{
			return levelSettings[id];
		}
		return null;
	}

	public void OnApplicationQuit()
	{
		if (!ExtraLevelsEnabled) return;
		Save();
	}

	/// <summary>
	/// A pause counts as focus loss. It shares lastFocus with OnApplicationFocus, so a pause and a
	/// focus loss together record once. Build indices 0 and 1 return before lastFocus changes.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (lastFocus != !pause && ExtraLevelsEnabled)
		{
			if (SceneManager.GetActiveScene().buildIndex <= 1)
				return;
			Debug.Log("Earnings:Apllication !Pause: " + (!pause) + " lastFocus:" + lastFocus);
			lastFocus = !pause;
			FocusChanged(!pause);
			if (pause)
				Save();
		}
	}

	public void OnApplicationFocus(bool focus)
	{
		if (lastFocus != focus && ExtraLevelsEnabled)
		{
			if (SceneManager.GetActiveScene().buildIndex <= 1)
				return;
			Debug.Log("Earnings:Apllication Focus: " + (focus) + " lastFocus:" + lastFocus);
			lastFocus = focus;
			FocusChanged(focus);
			if (!focus)
				Save();
		}
	}
}
