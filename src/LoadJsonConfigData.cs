/*
 * Reads a JSON config from StreamingAssets at startup and applies its language list and feature
 * flags to Config and Localization. It then fills SplashScreenParameters with the background and
 * splash list before telling the splash manager to start. Awake starts
 * ReadAndFetchSplashScreenManager, which runs FetchJsonData (load text, overwrite the config
 * object, FetchConfig) and then FetchSplashScreenParameters. The loader coroutines return nothing:
 * they write into the shared fields _textData, _byteData and _loadedSprite, which the caller reads
 * right after yielding on them, so loads must run one at a time. Paths containing "://" go through
 * UnityWebRequest, all others through File.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;
using UnityEngine.Networking;
using ALSATO;

public class LoadJsonConfigData : ELRENORMono
{
    [SerializeField]
    SplashscreenManager splashscreenManager;
    [SerializeField]
    string _configFile = "config";
    /// <summary>
    /// Created in Awake and overwritten field by field from JSON. It is set to null when the config
    /// text could not be read, and ReadAndFetchSplashScreenManager uses that null to skip the
    /// splashes.
    /// </summary>
    private ConfigBuildObject _configBuildObject;
    private string _textData;
    private byte[] _byteData;
    private string rootPath;
    private Sprite _loadedSprite;

    void Awake()
    {
        rootPath = Application.streamingAssetsPath;
        _configBuildObject = new ConfigBuildObject();
        // The serialized value is given without an extension; "config" becomes "config.json".
        _configFile = _configFile + ".json";
        StartCoroutine(ReadAndFetchSplashScreenManager());
    }

    void FetchConfig()
    {
        Debug.Log("fecthconfig".InRed());
        if (_configBuildObject != null)
        {
            // Names that match no SystemLanguage member are dropped, and matching is
            // case-sensitive: ["English", "english"] yields only SystemLanguage.English.
            string[] supportedLanguages = _configBuildObject.supportedLanguages.ToArray();
            var supportedLanguagesList = new List<SystemLanguage>();

            for (int i = 0; i < supportedLanguages.Length; i++)
            {
                SystemLanguage systemLanguage = ConvertStringToSystemLanguage(supportedLanguages[i]);
                if (systemLanguage != SystemLanguage.Unknown)
                {
                    supportedLanguagesList.Add(systemLanguage);
                }
            }

            Config.Instance.supportedLanguages = supportedLanguagesList.ToArray();
            Debug.Log("removing some language");
            // Config is updated first and its array is then passed to Localization, so both hold
            // the same filtered list.
            Localization.Instance.UpdateLanguageSystems(Config.Instance.supportedLanguages);
            Debug.Log("number of languages after removing some " + Localization.Instance.supportedLanguages.Length);

            if (!string.IsNullOrEmpty(_configBuildObject.gameTitle))
            {
                ChangeNameWindowTitle.ChangeName(Application.productName, _configBuildObject.gameTitle);
            }

            if (!string.IsNullOrEmpty(_configBuildObject.copyrightNotice))
            {
                Config.Instance.copyrightNotice = _configBuildObject.copyrightNotice;
            }

            // Booleans are copied unconditionally; keys absent from the JSON keep the fresh
            // object's default, false.
            Config.Instance.disableExternalLinks = _configBuildObject.disableExternalLinks;
            Config.Instance.disableSDKs = _configBuildObject.disableSDKs;
            Config.Instance.disableSteam = _configBuildObject.disableSteam;
            Config.Instance.isCollectorsEdition = _configBuildObject.isCollectorsEdition;
            Config.Instance.ignoreLocalizationInCinematics = _configBuildObject.ignoreLocalizationInCinematics;
            // The splash manager reads this in LoadFirstScene to decide whether consent must be
            // asked.
            splashscreenManager.disableSDKs = Config.Instance.disableSDKs;
        }
    }

    IEnumerator FetchSplashScreenParameters()
    {
        Debug.Log("Enter FetchSplashScreenParameters");
        Debug.Log("splashScreenObject ??  " + _configBuildObject);

        Debug.Log("background type" + _configBuildObject.backgroundType);
        Debug.Log("background sprite " + _configBuildObject.backgroundSprite);
        Debug.Log("background color " + _configBuildObject.backgroundColor);
        Debug.Log("can tap to skip " + _configBuildObject.tapToSkip.ToString());
        Debug.Log("container count " + _configBuildObject.splashContainer.Count);

        // The comparison is exact and case-sensitive; a type other than "color" or "sprite" leaves
        // the background type and value as they were.
        if (_configBuildObject.backgroundType.Equals("color"))
        {
            AutoSingleton<SplashScreenParameters>.Instance.backgroundType = SplashScreenParameters.eSplashScreenBackgroundType.color;
            AutoSingleton<SplashScreenParameters>.Instance.backgroundColor = _configBuildObject.backgroundColor;

            Debug.Log("Enter FetchSplashScreenParameters background color");
        }
        else if (_configBuildObject.backgroundType.Equals("sprite"))
        {
            AutoSingleton<SplashScreenParameters>.Instance.backgroundType = SplashScreenParameters.eSplashScreenBackgroundType.sprite;
            // Waits for the load, then reads the shared _loadedSprite it produced. The path is
            // taken relative to StreamingAssets.
            yield return LoadSpriteFromPath(Path.Combine(rootPath, _configBuildObject.backgroundSprite));
            AutoSingleton<SplashScreenParameters>.Instance.backgroundSprite = _loadedSprite;

            Debug.Log("Enter FetchSplashScreenParameters background sprite");
        }

        AutoSingleton<SplashScreenParameters>.Instance.canTapToSkip = _configBuildObject.tapToSkip;

        Debug.Log("Enter FetchSplashScreenParameters can tap to skip");

        if (_configBuildObject.splashContainer != null)
        {
            Debug.Log("Enter FetchSplashScreenParameters container");
            // Reuses the existing list so that splashes from an earlier run do not pile up.
            if (AutoSingleton<SplashScreenParameters>.Instance.splashs != null)
            {
                AutoSingleton<SplashScreenParameters>.Instance.splashs.Clear();
            }
            else
            {
                AutoSingleton<SplashScreenParameters>.Instance.splashs = new List<SplashScreenParameters.Splash>();
                Debug.Log("Enter FetchSplashScreenParameters creating a new splash List");
            }

            foreach (SplashContainer splashContainer in _configBuildObject.splashContainer)
            {
                Debug.Log("foreach splashContainer");
                var newSplash = new SplashScreenParameters.Splash();

                // A video entry takes precedence: its image, duration, zoom and imageMode are
                // ignored, and only the combined path is stored.
                if (!string.IsNullOrEmpty(splashContainer.video))
                {
                    newSplash.video = Path.Combine(rootPath, splashContainer.video);
                    Debug.Log("splash video");
                    AutoSingleton<SplashScreenParameters>.Instance.splashs.Add(newSplash);
                }
                else
                {
                    yield return LoadSpriteFromPath(Path.Combine(rootPath, splashContainer.image));
                    newSplash.sprite = _loadedSprite;
                    newSplash.duration = splashContainer.duration;
                    newSplash.zoom = splashContainer.zoom;

                    // Any other imageMode string leaves the Splash's default mode.
                    if (splashContainer.imageMode.Equals("fullscreen"))
                    {
                        newSplash.imageMode = SplashScreenParameters.eSplashScreenImageMode.fullscreen;
                    }
                    else if (splashContainer.imageMode.Equals("centered"))
                    {
                        newSplash.imageMode = SplashScreenParameters.eSplashScreenImageMode.centered;
                    }

                    Debug.Log("adding a splash image to the splashs List");

                    AutoSingleton<SplashScreenParameters>.Instance.splashs.Add(newSplash);
                }
            }
        }

        Debug.Log("Number of splashes " + AutoSingleton<SplashScreenParameters>.Instance.splashs.Count);
    }


    IEnumerator FetchJsonData()
    {
        // Cleared first so that a value left from an earlier call can't pass for a successful
        // read.
        _textData = null;
        yield return LoadTextFromPath(Path.Combine(rootPath, _configFile));
        var jsonTextFile = _textData;

        // Only a null result counts as failure; that null is what ends the whole sequence in
        // ReadAndFetchSplashScreenManager.
        if (_textData == null)
        {

            _configBuildObject = null;

            Debug.Log("splash screen object null");
            yield break;
        }



        Debug.Log(jsonTextFile);
        try
        {

            // Overwrites the existing object instead of creating one, so fields missing from the
            // JSON keep their current values. A parse error is logged and rethrown, which ends the
            // coroutine chain before FetchConfig.
            JsonUtility.FromJsonOverwrite(jsonTextFile, _configBuildObject);
        }
        catch (Exception e)
        {
            Debug.LogError("json error" + e);
            throw;
        }

        FetchConfig();

    }

    IEnumerator LoadTextFromPath(string path)
    {
        yield return ReadTextCoroutine(path);
        if (_textData == null)
        {
            Debug.Log("Text data not load from path " + path);
        }
    }

    IEnumerator LoadSpriteFromPath(string path)
    {
        // Both shared fields are cleared first so the caller never sees the sprite or bytes of an
        // earlier load.
        _loadedSprite = null;
        _byteData = null;
        yield return ReadByteCoroutine(path);

        if (_byteData == null)
        {
            Debug.Log("Can't load image data... : ");
            yield break;
        }
        // LoadImage replaces the initial size with the decoded image's size. The sprite covers the
        // whole texture, with its pivot at the bottom-left corner (Vector2.zero).
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(_byteData);
        _loadedSprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), Vector2.zero);
    }

    IEnumerator ReadTextCoroutine(string path)
    {
        Debug.Log("Enter read text coroutine path : " + path);
        // Paths with a scheme ("://") are fetched with UnityWebRequest; plain paths are read
        // synchronously from disk.
        if (path.Contains("://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(path);


            yield return www.SendWebRequest();

            _textData = www.result == UnityWebRequest.Result.Success ? www.downloadHandler.text : null;
            // Web results are trimmed, while file results are used as read.
            _textData = _textData?.Trim();
        }
        else
        {
            try
            {
                _textData = File.ReadAllText(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _textData = null;
            }
        }
    }

    IEnumerator ReadByteCoroutine(string path)
    {
        if (path.Contains("://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            _byteData = www.result == UnityWebRequest.Result.Success ? www.downloadHandler.data : null;
        }
        else
        {
            try
            {
                _byteData = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _byteData = null;
            }
        }
    }

    /// <summary>
    /// Runs the whole startup chain. StartDisplayingSplashes is called only after every sprite has
    /// loaded.
    /// </summary>
    IEnumerator ReadAndFetchSplashScreenManager()
    {
        yield return FetchJsonData();
        if (_configBuildObject != null)
        {
            yield return FetchSplashScreenParameters();
            splashscreenManager.StartDisplayingSplashes();
        }
        else
        {
            Debug.LogError("SplashScreen SKIPED");
        }
    }

    /// <summary>
    /// Scans all enum names in order, matching case-sensitively. No match returns Unknown, which
    /// FetchConfig filters out.
    /// </summary>
    private SystemLanguage ConvertStringToSystemLanguage(string language)
    {
        foreach (var systemLanguage in Enum.GetValues(typeof(SystemLanguage)))
        {
            if (systemLanguage.ToString().Equals(language))
            {
                return (SystemLanguage)systemLanguage;
            }
        }

        return SystemLanguage.Unknown;
    }
}
