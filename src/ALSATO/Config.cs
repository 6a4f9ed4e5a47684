/*
 * The build's settings, read at start from the config file: the supported languages, the copyright notice and the
 * feature flags.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class Config : AutoSingleton<Config>
    {
        public SystemLanguage[] supportedLanguages = { SystemLanguage.English };
        public string copyrightNotice;
        public bool disableExternalLinks;
        public bool disableSDKs;
        public bool disableSteam;
        public bool isCollectorsEdition;
        public bool ignoreLocalizationInCinematics;
    }
}
