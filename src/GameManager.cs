/*
 * Drives the game's screens and mouse input. Awake loads the save or creates it. Listeners on the
 * level events switch screens and the interaction flag. While levers remain, clicking a track
 * piece rotates it. The static Level, LeverUseCount and Score are shared with the level code:
 * setting Level resets the lever counter to the level's budget, and raising Score to the number of
 * trains raises the completion event. Button methods mostly just trigger events, so this class and
 * LevelManager react together.
 */
using System;
using UnityEngine.UI;
using CustomEvents;
using UnityEngine;
using EventType = CustomEvents.EventType;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [Header("Level Selector")]
    public Transform levelSelectorScreen;
    public LevelSelector levelSelector;
    public LevelSaveData saveData;
    public LevelSaveData defaultSaveData;


    [Header("UI Elements")]
    public Text leverUseCountText;
    public GameObject crashScreen;
    public GameObject wrongStationScreen;
    public GameObject pauseScreen;
    public GameObject winScreen;
    public GameObject mainScreen;

    public Transform starsContainer;
    public Sprite starWin;
    public Sprite starWinEmpty;
    /// <summary>
    /// The setter writes through instance, so it needs Awake to have run first; a value of 3 is
    /// shown as "3x".
    /// </summary>
    public static int LeverUseCount
    {
        get
        {
            return leverUseCount;
        }
        set
        {
            leverUseCount = value;
            instance.leverUseCountText.text = leverUseCount.ToString() + "x";
        }
    }
    private static int leverUseCount = 0;
    [Header("Interactions")]
    public LayerMask interactableLayer;
    private static int score = 0;
    public static int Score
    {
        get
        {
            return score;
        }
        set
        {
            score = value;
            // Completion fires once scored trains reach the level's train count; with an empty
            // trainData, the reset to 0 in StartLevel already completes the level.
            if (score >= level.trainData.Count)
                EventManager.triggerEvent(EventType.OnCompleteLevelEvent);
        }
    }
    public static Level level;
    public static Level Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
            // Element 0 of switchCount is the lever budget the counter starts from.
            LeverUseCount = level.switchCount[0];

        }
    }

    /// <summary>
    /// Gates clicks in Update; pause, crash, wrong station, win and the menus clear it, while
    /// StartLevel and continue set it.
    /// </summary>
    private bool canInteract = false;

    public float rotateDuration = 2;

    private void Awake()
    {
        // Assigned first because loadSaveData falls back to this instance's defaultSaveData when
        // the file can't be read.
        instance = this;
        Application.targetFrameRate = 30;


        crashScreen.SetActive(false);
        wrongStationScreen.SetActive(false);
        pauseScreen.SetActive(false);
        levelSelectorScreen.gameObject.SetActive(false);
        mainScreen.SetActive(true);

        // Null means there is no save file yet, so the defaults are written, held and shown.
        DataController.saveData = DataController.loadSaveData();

        if (DataController.saveData == null)
        {
            DataController.saveLevelData(defaultSaveData);
            DataController.saveData = defaultSaveData;
            levelSelector.SaveData = defaultSaveData;

        }
        else
            levelSelector.SaveData = DataController.saveData;

    }

    private void OnEnable()
    {
        EventManager.registerEventListener(EventType.OnTrainCrashEvent, onTrainCrash);
        EventManager.registerEventListener(EventType.OnEnterWrongStationEvent, onEnterWrongStation);
        EventManager.registerEventListener(EventType.StartLevel, StartLevel);
        EventManager.registerEventListener(EventType.OnCompleteLevelEvent, OnCompleteLevelEvent);

        EventManager.registerEventListener(EventType.PauseGame, onPauseGame);

        EventManager.registerEventListener(EventType.ContinueGame, onContinueGame);
    }

    private void OnDisable()
    {
        EventManager.unregisterEventListener(EventType.OnTrainCrashEvent, onTrainCrash);
        EventManager.unregisterEventListener(EventType.OnEnterWrongStationEvent, onEnterWrongStation);
        EventManager.unregisterEventListener(EventType.StartLevel, StartLevel);
        EventManager.unregisterEventListener(EventType.OnCompleteLevelEvent, OnCompleteLevelEvent);

        EventManager.unregisterEventListener(EventType.PauseGame, onPauseGame);

        EventManager.unregisterEventListener(EventType.ContinueGame, onContinueGame);
    }

    private void onPauseGame()
    {
        pauseScreen.SetActive(true);
        canInteract = false;
    }

    private void onContinueGame()
    {
        pauseScreen.SetActive(false);
        canInteract = true;
    }

    private void OnApplicationQuit()
    {
        // Writes whatever progress DataController.saveData holds at exit.
        DataController.saveLevelData(DataController.saveData);
    }

    private void onTrainCrash()
    {
        canInteract = false;
        crashScreen.SetActive(true);
    }

    private void onEnterWrongStation()
    {
        canInteract = false;
        wrongStationScreen.SetActive(true);
    }


    private void OnCompleteLevelEvent()
    {

        canInteract = false;

        winScreen.SetActive(true);

        int i = 0;
        // Budget minus remaining levers gives the switches used; with a budget of 5 and 2 left, 3
        // were used, and getStarCount maps that to stars.
        int stars = level.getStarCount(level.switchCount[0] - LeverUseCount);



        // Walks the children of the win screen's "Stars" object in order and fills the first stars
        // of them; with 2 stars and three children, the last one stays empty.
        foreach (Transform starTransform in winScreen.transform.Find("Stars"))
        {
            starTransform.GetComponent<Image>().sprite = (i < stars) ? starWin : starWinEmpty;
            i++;
        }

    }


    private void StartLevel()
    {
        canInteract = true;
        // The Score setter reads the static level, which LevelManager's StartLevel assigns through
        // the Level property.
        Score = 0;
        winScreen.SetActive(false);
        crashScreen.SetActive(false);
        wrongStationScreen.SetActive(false);
        pauseScreen.SetActive(false);
        levelSelectorScreen.gameObject.SetActive(false);
        mainScreen.SetActive(false);

        Camera.main.transform.position = level.cameraPosition;
        Camera.main.transform.rotation = Quaternion.Euler(level.cameraRotation);

    }

    public void restartLevel()
    {

        EventManager.triggerEvent(EventType.StartLevel);
    }

    public void pauseGame()
    {
        EventManager.triggerEvent(EventType.PauseGame);
    }

    public void continueGame()
    {
        EventManager.triggerEvent(EventType.ContinueGame);
    }

    public void mainMenu()
    {
        canInteract = false;
        winScreen.SetActive(false);
        crashScreen.SetActive(false);
        wrongStationScreen.SetActive(false);
        pauseScreen.SetActive(false);
        mainScreen.SetActive(true);
        levelSelectorScreen.gameObject.SetActive(false);

    }

    public void quitGame()
    {
        Application.Quit();
    }

    public void nextLevel()
    {
        // Uses levelIndex + 1 as a position in LevelManager's list, so the list order must match
        // the level indices.
        int newLevel = level.levelIndex + 1;

        if (newLevel < LevelManager.instance.levels.Count)
        {
            LevelManager.instance.level = LevelManager.instance.levels[newLevel];
            EventManager.triggerEvent(EventType.StartLevel);
        }
        else
        {
            // After the last level, the level selector opens instead.
            selectLevelButton();
        }
    }

    public void selectLevelButton()
    {
        canInteract = false;

        winScreen.SetActive(false);
        wrongStationScreen.SetActive(false);
        mainScreen.SetActive(false);
        levelSelectorScreen.gameObject.SetActive(true);

    }

    private void Update()
    {
        // With no levers left, clicks are ignored entirely.
        if (LeverUseCount <= 0)
            return;

        if (canInteract && Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, interactableLayer))
            {
                Debug.DrawLine(ray.origin, hit.point);
                // Passing false shifts the hit point by half a tile, so it resolves to the tile
                // whose center is nearest; that tile's track object carries the Interactable added
                // during generation.
                Tile tile = Level.getTileFromPosition(hit.point, false);
                // rotateTrack ignores the click while a turn is already running, and spends the
                // lever itself.
                tile.track.GetComponent<Interactable>().rotateTrack(rotateDuration);
            }
        }
    }
}
