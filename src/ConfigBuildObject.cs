/*
 * Serializable data that JsonUtility fills from the build config JSON in LoadJsonConfigData; field
 * names must match the JSON keys.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ConfigBuildObject
{
    public string backgroundType;
    public Color backgroundColor;
    public string backgroundSprite;
    public bool tapToSkip;
    public List<SplashContainer> splashContainer;

    public List<string> supportedLanguages;
    public string gameTitle;
    public string copyrightNotice;
    public bool disableSDKs;
    public bool disableExternalLinks;
    public bool disableSteam;
    public bool isCollectorsEdition;
    public bool ignoreLocalizationInCinematics;
}

[System.Serializable]
public class SplashContainer
{
    /// <summary>
    /// When video is non-empty the loader uses only it, and the other fields matter only for image
    /// splashes.
    /// </summary>
    public string video;
    public string image;
    public float duration;
    public float zoom;
    public string imageMode;
}
