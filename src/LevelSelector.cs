/*
 * Shows the level list one page at a time: assigning SaveData or turning a page redraws the
 * container with one prefab per entry on the current page, and completeLevel records a result,
 * saves it and redraws.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelector : MonoBehaviour
{
    public static LevelSelector instance;
    public GameObject prefab;
    public Transform container, nextButton;

    private LevelSaveData saveData;
    private int index;
    public int maxLevels = 3;
    public List<Level> levels = new List<Level>();

    public LevelSaveData SaveData
    {
        get { return saveData; }
        set
        {
            saveData = value;
            updateUI();
        }
    }

    private void Awake()
    {
        instance = this;
    }

    void updateUI()
    {
        // Only children carrying LevelUI are removed, so the next button and any other fixed
        // children survive each redraw.
        foreach (Transform child in container)
        {
            if (child.GetComponent<LevelUI>() != null)
            {
                Destroy(child.gameObject);
            }
        }

        // Page index covers entries from index*maxLevels up to but excluding (index+1)*maxLevels,
        // clipped to the list length; with maxLevels 3, page 1 shows entries 3, 4 and 5.
        for (int i = index * maxLevels; i < (index + 1) * maxLevels && i < saveData.saveData.Count; i++)
        {
            SaveData data = saveData.saveData[i];
            var clone = Instantiate(prefab, transform.position, transform.rotation, container);
            clone.GetComponent<LevelUI>().updateUI(data);
        }

        // Keeps the next button after the newly added entries.
        nextButton.SetAsLastSibling();
    }
    public void nextPage()
    {
        // A last page may be partial: 7 entries with 3 per page give pages 0, 1 and 2.
        if ((index + 1) * maxLevels < saveData.saveData.Count)
        {
            index += 1;
            updateUI();
        }
    }

    public void previousPage()
    {
        if (index - 1 >= 0)
        {
            index -= 1;
            updateUI();
        }
    }

    public void completeLevel(int index, int stars)
    {
        if (index < DataController.saveData.saveData.Count)
        {
            var data = DataController.saveData.saveData[index];
            data.stars = Mathf.Max(data.stars, stars);
            DataController.saveData.saveData[index] = data;
            // The completed entry's levelIndex names the entry to unlock; an out-of-range value
            // unlocks nothing, but the stars are still saved.
            if (data.levelIndex < DataController.saveData.saveData.Count)
            {
                DataController.saveData.saveData[data.levelIndex].locked = false;
            }
            DataController.saveLevelData(DataController.saveData);
            updateUI();
        }

    }
}
