using UnityEngine;
using MadLevelManager;

/// <summary>
/// Level progress and the level windows of a scene. Each level's best stars are kept in the Mad
/// Level Manager profile; a level without them is not completed. A level is unlocked when it is
/// first in its group, the one before it is completed, or the game is the full version.
/// </summary>
public class MGLevelManager : MonoBehaviour
{
    public MGLevelWindow[] levelWindows;

    private MGLevelWindow currentWindow = null;

    /// <summary>
    /// Best stars of the level, or -1 while it is not completed.
    /// </summary>
    private int GetStars(string levelName) {
        return MadLevelProfile.GetProfileInteger(levelName + "/stars", -1);
    }

    private bool IsUnlocked(string[] levelNames, int index) {
        return index == 0 || GetStars(levelNames[index - 1]) >= 0 || MGWaterGlobal.instance.isFullVersion;
    }

    public int ReloadStarCount() {
        int starCount = 0;
        foreach(string levelName in MadLevel.GetAllLevelNames(null)) {
            starCount += System.Math.Max(0, GetStars(levelName));
        }
        return starCount;
    }

    /// <summary>
    /// Completes the current level. Its best stars are kept when this try gathered fewer.
    /// </summary>
    public void ClearCurrentLevel(int stars) {
        string levelName = MadLevel.currentLevelName;
        MadLevelProfile.SetProfileInteger(levelName + "/stars", System.Math.Max(stars, GetStars(levelName)));
    }

    public bool CanGoNextLevel() {
        return MGWaterGlobal.instance.isFullVersion || GetStars(MadLevel.currentLevelName) >= 0;
    }

    /// <summary>
    /// Whether the next level of the group (or with false the current one) is still locked. A
    /// group's last level has no next one to unlock.
    /// </summary>
    public bool NeedToUnlock(bool next) {
        string[] levelNames = MadLevel.GetAllLevelNames(MadLevel.currentGroupName);
        int index = System.Array.IndexOf(levelNames, MadLevel.currentLevelName) + (next ? 1 : 0);
        return index < levelNames.Length && !IsUnlocked(levelNames, index);
    }

    /// <summary>
    /// levelNumber counts from 1 within the group.
    /// </summary>
    public void LoadLevel(string groupName, int levelNumber) {
        MadLevel.LoadLevelByName(MadLevel.GetAllLevelNames(groupName)[levelNumber - 1]);
    }

    public void ReloadLevels() {
        foreach(MGLevelWindow window in levelWindows) {
            string[] levelNames = MadLevel.GetAllLevelNames(window.groupName);
            window.levels = new string[levelNames.Length];
            for(int i = 0; i < levelNames.Length; ++i) {
                if(IsUnlocked(levelNames, i)) {
                    window.levels[i] = levelNames[i] + ": " + System.Math.Max(0, GetStars(levelNames[i])) + " stars";
                } else {
                    window.levels[i] = levelNames[i] + ": locked";
                }
            }
        }
    }

    public void SetCurrentWindow(string typeName) {
        foreach(MGLevelWindow window in levelWindows) {
            window.gameObject.SetActive(window.groupName == typeName);
            if(window.groupName == typeName) {
                currentWindow = window;
            }
        }
    }

    public MGLevelWindow GetCurrentWindow() {
        return currentWindow;
    }

    public void LoadNewLevelUI(int chapterNum) {
        ReloadLevels();
        SetCurrentWindow("Chapter" + chapterNum.ToString());
    }
}
