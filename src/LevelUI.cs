/*
 * Shows one level's entry in a level-select list from its SaveData, swapping the number for a lock
 * icon when the level is locked. playLevel acts on the SaveData that updateUI last stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : MonoBehaviour {

    [Header ("UI Elements")]
    public Transform starsContainer;

    public Text levelIndex;
    public Image lockImage;

    [Header ("Values")]
    public Sprite star_empty;

    public Sprite star_filled;

    public SaveData saveData;

    public void updateUI (SaveData data) {
        saveData = data;
        levelIndex.gameObject.SetActive (!data.locked);
        levelIndex.text = data.levelIndex.ToString ();
        lockImage.gameObject.SetActive (data.locked);
        setStars (data.stars);
    }

    public void setStars (int amount) {
        // Counts children from 1, so amount 2 with three stars gives filled, filled, empty.
        int i = 1;
        foreach (Transform child in starsContainer) {
            child.GetComponent<Image> ().sprite = i <= amount ? star_filled : star_empty;
            i++;
        }
    }

    public void playLevel () {
        if (!saveData.locked) {
            // levelIndex is 1-based, so level 3 selects levels[2].
            LevelManager.instance.level = LevelManager.instance.levels[saveData.levelIndex - 1];
            CustomEvents.EventManager.triggerEvent (CustomEvents.EventType.StartLevel);
        }
    }

}
