/*
 * Plays a fixed sprite sequence on an Image if the object has one, or otherwise on a
 * SpriteRenderer, advancing one frame every delayBetweenSprites milliseconds. With loop set, each
 * pass starts a fresh coroutine for the next pass as it ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpritesheetAnimator : MonoBehaviour
{
    [SerializeField]
    Sprite[] sprites;

    [SerializeField]
    int delayBetweenSprites;

    [SerializeField]
    bool loop;

    SpriteRenderer _spriteRenderer;

    SpriteRenderer spriteRenderer
    {
        get
        {
            // Looked up lazily and rechecked for as long as it is null.
            if (!_spriteRenderer)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
        set => _spriteRenderer = value;
    }

    Image _image;

    Image image
    {
        get
        {
            if (!_image)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    private void Start()
    {
        // Image takes priority when both components exist; with neither, nothing plays.
        if (image)
        {
            StartCoroutine(AnimateImage());
        }
        else if (spriteRenderer)
        {
            StartCoroutine(AnimateSpriteRenderer());
        }
    }

    IEnumerator AnimateSpriteRenderer()
    {
        // One WaitForSeconds is reused for every frame; a delay of 100 gives 0.1 s per sprite.
        WaitForSeconds wait = new WaitForSeconds(delayBetweenSprites / 1000f);
        for (int i = 0, length = sprites.Length; i < length; i++)
        {
            spriteRenderer.sprite = sprites[i];

            yield return wait;
        }

        if (loop)
        {
            StartCoroutine(AnimateSpriteRenderer());
        }

        yield return null;
    }

    IEnumerator AnimateImage()
    {
        WaitForSeconds wait = new WaitForSeconds(delayBetweenSprites / 1000f);
        for (int i = 0, length = sprites.Length; i < length; i++)
        {
            // overrideSprite shows the frame without changing the Image's assigned sprite.
            image.overrideSprite = sprites[i];

            yield return wait;
        }

        if (loop)
        {
            StartCoroutine(AnimateImage());
        }

        yield return null;
    }
}
