// Stand-in for Mad Level Manager (MadLevelManager): profiles of saved values, kept in PlayerPrefs
// under the profile's name, and the levels, their groups and order, read from the project's level
// list (Levels.txt: name, group, scene; the first is the main menu). Loading a level loads its scene.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MadLevelManager
{
    public static class MadLevelProfile
    {
        private static HashSet<string> registered = new HashSet<string>();
        private static string current = "default";

        public static void RegisterProfile(string profileName) { registered.Add(profileName); }

        public static string profile
        {
            get { return current; }
            set {
                if(!registered.Contains(value)) throw new ArgumentException("Profile " + value + " is not registered");
                current = value;
            }
        }

        public static bool GetProfileBoolean(string key, bool defaultValue) { return GetProfileInteger(key, defaultValue ? 1 : 0) != 0; }
        public static void SetProfileBoolean(string key, bool value) { SetProfileInteger(key, value ? 1 : 0); }
        public static int GetProfileInteger(string key, int defaultValue) { return PlayerPrefs.GetInt(current + "/" + key, defaultValue); }
        public static void SetProfileInteger(string key, int value) { PlayerPrefs.SetInt(current + "/" + key, value); }
    }

    public static class MadLevel
    {
        private static List<string[]> levels;

        public static string currentLevelName { get; private set; }
        public static string currentGroupName { get { return Level(currentLevelName)[1]; } }

        private static List<string[]> Levels
        {
            get {
                if(levels == null) {
                    levels = new List<string[]>();
                    foreach(string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Levels.txt"))) {
                        if(line.Trim().Length > 0 && !line.StartsWith("#")) levels.Add(line.Split(','));
                    }
                }
                return levels;
            }
        }

        private static string[] Level(string levelName) { return Levels.Find(level => level[0] == levelName); }

        /// <summary>The names of a group's levels in order; with null, of every level.</summary>
        public static string[] GetAllLevelNames(string groupName)
        {
            return Levels.FindAll(level => groupName == null || level[1] == groupName).ConvertAll(level => level[0]).ToArray();
        }

        public static void LoadLevelByName(string levelName)
        {
            currentLevelName = levelName;
            SceneManager.LoadScene(Level(levelName)[2]);
        }

        public static void LoadFirst() { LoadLevelByName(Levels[0][0]); }
        public static void ReloadCurrent() { LoadLevelByName(currentLevelName); }
        public static bool HasNextInGroup() { return NextInGroup() != null; }
        public static void LoadNextInGroup() { LoadLevelByName(NextInGroup()); }

        private static string NextInGroup()
        {
            int index = Levels.IndexOf(Level(currentLevelName));
            return index + 1 < Levels.Count && Levels[index + 1][1] == currentGroupName ? Levels[index + 1][0] : null;
        }
    }
}
