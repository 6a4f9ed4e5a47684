/*
 * A detail found with the magnifying glass: it counts as contained when its position, mapped into
 * the glass's validation field, lies within half that field's width. On validation it places a
 * found marker on the analysed object. When its animation ends, it crops the area around itself
 * from the zoom frame's sprite or render texture into a new sprite. That sprite goes to the
 * window's progress along with the description. Init needs an ObjectAnalyzeMinigameWindow and a
 * parent ObjectAnalyze_Zoom.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ALSATO.MiniGames;
using ALSATO.MiniGames.Fingerprint;
using ELRENOR;

public class ObjectAnalyze_Detail : Minigame_ElementToFindAndFill
{
    private ObjectAnalyzeMinigameWindow context;
    private Transform fingerPrint;
    [SerializeField]
    private RectTransform detailFoundPrefab;
    [SerializeField]
    private ObjectAnalyze_DetailData detailData;

    private RectTransform frame;
    private Image searchImage;

    public override void Init(MiniGameWindow game) {
        context = game as ObjectAnalyzeMinigameWindow;
        containingRect = context.magnifyingGlass.validateField;
        fillTime = context.completionTime;
        fingerPrint = context.objectToAnalyzeZoom.objectToAnalyze;
        var zoom = GetComponentInParent<ObjectAnalyze_Zoom>();
        frame = zoom.GetComponent<RectTransform>();
        searchImage = frame.GetComponent<Image>();
        base.Init(game);
    }

    public override void Blink() {
        context.ValidateEvidence(transform);

        RectTransform _detailFound = Instantiate(detailFoundPrefab);

        _detailFound.SetParent(fingerPrint);

        _detailFound.anchoredPosition = transform.parent.GetComponent<RectTransform>().anchoredPosition / 2;
        _detailFound.localScale = Vector3.one;

        base.Blink();
    }



    public override void OnAnimationFinished() {

        Texture2D detailfound;
        int width, height;
        Sprite found;

        if (searchImage) {
            detailfound = searchImage.sprite.texture;
            int offsetX, offsetY;
            // Packed sprites sit inside an atlas, so the crop is measured within the sprite's own
            // rect and then shifted by its atlas position.
            if (searchImage.sprite.packed) {
                var packedSpriteRect = searchImage.sprite.textureRect;
                height = (int)packedSpriteRect.height;
                width = (int)packedSpriteRect.width;
                offsetX = (int)packedSpriteRect.x;
                offsetY = (int)packedSpriteRect.y;
            }
            else {
                height = detailfound.height;
                width = detailfound.width;
                offsetX = 0;
                offsetY = 0;
            }

            Rect rect = GetCutRect(width, height, offsetX, offsetY);
            found = Sprite.Create(detailfound, rect, Vector2.one * 0.5f);
        }
        else {
            var image = frame.GetComponent<RawImage>();
            RenderTexture renderTexture = image.mainTexture as RenderTexture;
            RenderTexture activeRenderTexture = RenderTexture.active;

            width = renderTexture.width;
            height = renderTexture.height;

            Rect rect = GetCutRect(width, height, 0, 0);

            detailfound = new Texture2D((int)rect.width, (int)rect.height);
            // ReadPixels copies from the active render texture, so it is swapped in here and
            // restored afterwards.
            RenderTexture.active = renderTexture;
            // Mirrors the crop vertically; for example, height 512, y 100 and crop height 64 read
            // from y 348.
            rect.y = renderTexture.height - rect.y - rect.height;
            detailfound.ReadPixels(rect, 0, 0);
            detailfound.Apply();
            RenderTexture.active = activeRenderTexture;

            // The new texture holds only the crop, so the sprite uses all of it, starting at the
            // origin.
            rect.position = Vector2.zero;
            found = Sprite.Create(detailfound, rect, Vector2.one * 0.5f);
        }


        context.IncreaseProgress(found, detailData.description);
        base.OnAnimationFinished();
    }
    /// <summary>
    /// Maps this detail's position in the frame to a texture-space rect. The normalized position
    /// times the texture size gives the centre, and the detail's rect scaled by
    /// foundImageScaleFactor gives the size. The data offset is added, and the rect is then pushed
    /// back inside the texture with a one-pixel margin. Example: width 512, detail three quarters
    /// across, width 40 scaled by 2.5 to 100, gives x from 334 to 434.
    /// </summary>
    private Rect GetCutRect(int textureWidth, int textureHeight, int offsetX, int offsetY) {
        var localPos = frame.InverseTransformPoint(transform.position);

        Rect cropRect = frame.rect;
        Rect rectToCrop = GetComponent<RectTransform>().rect;
        Rect offsetRect = cropRect;
        offsetRect.x += (cropRect.width - offsetRect.width) * 0.5f;

        rectToCrop.x = Mathf.InverseLerp(offsetRect.xMin, offsetRect.xMax, localPos.x) * textureWidth;
        rectToCrop.y = Mathf.InverseLerp(offsetRect.yMin, offsetRect.yMax, localPos.y) * textureHeight;
        rectToCrop.size *= detailData.foundImageScaleFactor;

        rectToCrop.x -= rectToCrop.width / 2;
        rectToCrop.y -= rectToCrop.height / 2;
        rectToCrop.position += detailData.offset;

        if (rectToCrop.xMin < 0) {
            // Example: xMin of -6 shifts x right by 7, so xMin becomes 1.
            rectToCrop.x -= rectToCrop.xMin - 1.0f;
        }
        else if (rectToCrop.xMax > textureWidth) {
            rectToCrop.x -= rectToCrop.xMax - textureWidth + 1.0f;
        }

        if (rectToCrop.yMin < 0) {
            rectToCrop.y -= rectToCrop.yMin - 1.0f;
        }
        else if (rectToCrop.yMax > textureHeight) {
            rectToCrop.y -= rectToCrop.yMax - textureHeight + 1.0f;
        }
        rectToCrop.x += offsetX;
        rectToCrop.y += offsetY;
        return rectToCrop;
    }

    public override bool CheckIfContains() {
        return Vector2.Distance(rect.anchoredPosition, containingRect.switchToRectTransform(rect)) < containingRect.rect.width / 2;
    }
}
