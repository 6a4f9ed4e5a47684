/*
 * What the splash screen shows: its background (a colour or a sprite), whether a tap skips a splash, and the list of
 * splashes, each a video or a sprite shown for a duration. Filled at start from the build's config file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    public class SplashScreenParameters : AutoSingleton<SplashScreenParameters>
    {
        public enum eSplashScreenBackgroundType
        {
            color,
            sprite
        }

        public enum eSplashScreenImageMode
        {
            fullscreen,
            centered
        }

        [Serializable]
        public class Splash
        {
            public string video;
            public Sprite sprite;
            public float duration;
            public float zoom = 1f;
            public eSplashScreenImageMode imageMode;
        }

        public eSplashScreenBackgroundType backgroundType;
        public Color backgroundColor = Color.black;
        public Sprite backgroundSprite;
        public bool canTapToSkip;
        public List<Splash> splashs = new List<Splash>();
    }
}
