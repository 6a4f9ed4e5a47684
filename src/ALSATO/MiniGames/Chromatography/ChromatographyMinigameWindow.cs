/*
 * Sets up a chromatography round and counts correct matches. Initialization hides the unused tile
 * columns and shifts the rest. It gives each visible tile a distinct random sprite paired with its
 * result sprite, then puts those result sprites on the result images in random order. Each slot
 * records the tile sprite that matches its result image. OnSuccess counts matches, and the third
 * one completes and finishes the game.
 */
using ELRENOR;
using ELRENOR.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO.MiniGames.Chromatography
{
    public class ChromatographyMinigameWindow : Minigame_CloneCharacter
    {
        [HideInInspector]
        public ChromatographyMinigamePreset currentPreset;

        [SerializeField]
        private Chromatography_Tile[] tiles;

        [SerializeField]
        private Image[] tilesResultImages;

        [SerializeField]
        public Chromatography_Slot[] tileSlots;

        private int progress;

        [HideInInspector]
        public bool success;

        public override Type PresetType => typeof(ChromatographyMinigamePreset);

        public override void InitMiniGameWindow(MiniGame owner, Customer customer, MiniGamePreset preset)
        {
            currentPreset = this.BaseInit<ChromatographyMinigamePreset, ChromatographyMinigameState, ChromatographyMinigameWindow>(owner, customer, preset);

            var tilesList = currentPreset.tileSet.tiles.ToList();
            var resultTilesList = currentPreset.tileSet.resultTiles.ToList();
            List<Sprite> correctResultTiles = new List<Sprite>();
            List<Sprite> tilesResults = new List<Sprite>();

            // Starts at index 5, so six tile columns are expected. Columns tilesAmount through 5
            // are deactivated; for example, tilesAmount 4 hides indices 5 and 4.
            for (int i = 5; i >= currentPreset.tilesAmount; i--)
            {
                tiles[i].transform.parent.gameObject.SetActive(false);
            }

            for (int i = 0; i < currentPreset.tilesAmount; i++)
            {
                RectTransform tileRect = tiles[i].transform.parent.GetComponent<RectTransform>();
                // Shifts each visible column 80.85 units per hidden column; tilesAmount 4 moves
                // them 161.7 units right.
                tileRect.anchoredPosition = new Vector2(tileRect.anchoredPosition.x + (80.85f  * (6 - currentPreset.tilesAmount)), 
                                                        tileRect.anchoredPosition.y);
                
                // The tile and result lists share indices, so removing the same index from both
                // keeps each tile paired with its result. The tutorial uses index i and removes
                // nothing.
                var randomInt = currentPreset.isTutorial ? i : UnityEngine.Random.Range(0, tilesList.Count);
                tiles[i].image.overrideSprite = tilesList[randomInt];
                tilesResults.Add(resultTilesList[randomInt]);
                correctResultTiles.Add(tilesList[randomInt]);
                if (!currentPreset.isTutorial)
                {
                    tilesList.RemoveAt(randomInt);
                    resultTilesList.RemoveAt(randomInt);
                }
            }

            for (int i = 0; i < tilesResultImages.Length; i++)
            {
                var image = tilesResultImages[i];
                // The tutorial picks indices 2, 1 and 0 from the shrinking list, so the images
                // show the results of tiles 2, 1 and 0. Otherwise each pick is random and then
                // removed, so no pair repeats. There must be at least as many visible tiles as
                // result images.
                var randomInt = currentPreset.isTutorial ? 2 - i : UnityEngine.Random.Range(0, tilesResults.Count);
                image.overrideSprite = tilesResults[randomInt];
                // The slot stores the matching tile sprite, not the result sprite.
                tileSlots[i].correctTile = correctResultTiles[randomInt];
                tilesResults.RemoveAt(randomInt);
                correctResultTiles.RemoveAt(randomInt);
            }

            foreach (var tile in tiles)
            {
                if (tile.transform.parent.gameObject.activeSelf)
                {
                    tile.Init(this);
                }
            }

            CloneCharacter();
        }

        /// <summary>
        /// The first two correct matches only play the unanimated correct effect. The third sets
        /// success, plays the full effect, completes and finishes the game, and disables every
        /// visible tile's button. Later calls go to the else branch.
        /// </summary>
        public void OnSuccess(Transform _tile)
        {
            progress++;
            if (progress == 3)
            {
                success = true;
                OnGameCorrect(_tile, "minigameClickParticlesPool", dontAnimate: false);
                OnGameCompleted();
                OnGameFinished(false);
                foreach (var tile in tiles)
                {
                    if (tile.transform.parent.gameObject.activeSelf)
                    {
                        tile.alsatoButton.enabled = false;
                    }
                }
            }
            else
            {
                OnGameCorrect(_tile, "minigameClickParticlesPool", dontAnimate: true);
            }
        }
    }
}
