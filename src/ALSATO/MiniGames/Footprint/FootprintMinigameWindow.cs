/*
 * Footprint-matching game in which the player picks, from a row of buttons, the shape that fits
 * the footprint on the ground. Initialization shows the preset shape and fills the buttons with
 * distinct random sprites from the preset footprints. It makes sure one button carries the preset
 * shape, then clicks a different button so the round starts on a wrong choice. OnButtonPressed
 * copies the pressed sprite into the shape's overrideSprite and stores in ground.goodMatch whether
 * footprintMatches pairs it with the displayed footprint.
 */
using DG.Tweening;
using ALSATO.Animations;
using ALSATO.Helpers;
using ELRENOR;
using ELRENOR.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Footprint
{
    /// <summary>
    /// The window which controls the game logic
    /// </summary>
    public class FootprintMinigameWindow : MiniGameWindow
    {
        /// <summary>
        /// A footprint - shape combination
        /// </summary>
        [Serializable]
        public struct FootprintMatch
        {
            public Sprite footprint;
            public Sprite shape;
        }

        [HideInInspector]
        public FootprintMinigamePreset currentPreset;

        [SerializeField]
        private Footprint_Ground ground;

        /// <summary>
        /// The footprint displayed on the ground
        /// </summary>
        public Image footprint;

        /// <summary>
        /// The shape to match the footprint with
        /// </summary>
        public Image shape;

        /// <summary>
        /// The shapes buttons images
        /// </summary>
        [SerializeField]
        private Image[] buttonsImage;

        /// <summary>
        /// All right footprint-shape combinations
        /// </summary>
        [SerializeField]
        private FootprintMatch[] footprintMatches;

        /// <summary>
        /// Sprites already put on buttons, used to keep them distinct; it is never cleared.
        /// </summary>
        private List<Sprite> spritesAssigned = new List<Sprite>();

        public override Type PresetType => typeof(FootprintMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            currentPreset = this.BaseInit<FootprintMinigamePreset, FootprintMinigameState, FootprintMinigameWindow>(owner, customer, preset);

            shape.sprite = currentPreset.shape;

            // Each button needs a different sprite, and the draw loop retries until it finds an
            // unused one. With fewer distinct footprints than buttons it would never end, so the
            // round is abandoned here instead.
            if (buttonsImage.Length > currentPreset.footprints.Distinct().Count())
            {
                Debug.LogError("Not enough sprites defined in the game preset");
                return;
            }

            SetButtonsImages();

            ground.Init(this);
        }

        /// <summary>
        /// Randomly sets the buttons images
        /// </summary>
        private void SetButtonsImages()
        {
            for (int i = 0; i < buttonsImage.Length; i++)
            {
                var currentButton = buttonsImage[i];
                var randomSprite = currentPreset.footprints.GetElementAtRandomIndex();

                // Redraws until the sprite is unused. The last buttons may take several draws when
                // few unused sprites remain.
                while (CheckIfAlreadyAssigned(randomSprite))
                {
                    randomSprite = currentPreset.footprints.GetElementAtRandomIndex();
                }

                currentButton.sprite = randomSprite;
                spritesAssigned.Add(currentButton.sprite);
            }
        
            bool setRightButton = true;
            Image rightImage = null;
            foreach (var button in buttonsImage)
            {
                if(shape.sprite == button.sprite)
                {
                    rightImage = button;
                    setRightButton = false;
                }
            }

            // If no drawn sprite equals the shape, a random button is overwritten with it. Either
            // way exactly one button shows the right shape.
            if (setRightButton)
            {
                rightImage = buttonsImage.GetElementAtRandomIndex();
                rightImage.sprite = shape.sprite;
            }

            SelectButtonAtStart(rightImage);
        }
    
        /// <summary>
        /// Invokes the onClick of a random button other than the right one; the Button is expected
        /// on the image's parent. This needs at least two buttons, since the loop draws until it
        /// gets a different one.
        /// </summary>
        private void SelectButtonAtStart(Image rightImage)
        {
            var wrong = buttonsImage.GetElementAtRandomIndex();

            while (wrong == rightImage)
            {
                wrong = buttonsImage.GetElementAtRandomIndex();
            }
            wrong.transform.parent.GetComponent<Button>().onClick.Invoke();
        }

        private bool CheckIfAlreadyAssigned(Sprite newSprite)
        {
            foreach (var sprite in spritesAssigned)
            {
                if (sprite == newSprite)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnButtonPressed(Image image)
        {
            // Uses overrideSprite so that shape.sprite keeps the preset shape.
            shape.overrideSprite = image.sprite;
            ground.goodMatch = CheckMatch();
        }

        /// <summary>
        /// The first entry whose footprint equals the displayed footprint decides the result; with
        /// no such entry the result is false.
        /// </summary>
        public bool CheckMatch()
        {
            foreach (var match in footprintMatches)
            {
                if (match.footprint == footprint.sprite)
                {
                    return match.shape == shape.overrideSprite;
                }
            }
            return false;
        }
    }
}
