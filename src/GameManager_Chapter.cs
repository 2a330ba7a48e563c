/*
 * Holds one chapter's level count, scene name and screensaver name; the inspector array of
 * chapters orders the game's progression.
 */
using UnityEngine;
using System;

    public partial class GameManager : MonoBehaviour
    {
        [Serializable]
        public struct Chapter
        {
            public string ScaneName;
            public string ScreencaverName;
            public int MaxLevels;
            public Chapter(int maxLevels, string scaneName, string screencaverName)
            {
                MaxLevels = maxLevels;
                ScaneName = scaneName;
                ScreencaverName = screencaverName;
            }
    }
}
