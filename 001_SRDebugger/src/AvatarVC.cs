/*
 * Shows the character's portrait either as a saved image or as a 3D model that a camera renders
 * into a RawImage, and keeps a thumbnail image asset on the character in step with it. On enable
 * it loads saved avatar bytes, falls back to the model when there are none, and schedules a
 * thumbnail rebuild when no thumbnail exists or the one found is small. Setting ChangeImage makes
 * the next Update switch to the model and rebuild the thumbnail five seconds later.
 * ChangeThumbnail replaces the character's thumbnail children with a JPG of the image or a scaled
 * PNG of the model's render, then saves the character.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using DG.Tweening;
using RPGSuiteUnityFramework.CharacterAvatars;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;

public class AvatarVC : UpdatableVC
{
    /// <summary>
    /// Mask sizes in UI units: square for images and the short model view, tall for the expanded
    /// model view.
    /// </summary>
    private readonly Vector2 SMALL_MASK = new Vector2(256, 256);
    private readonly Vector2 LARGE_MASK = new Vector2(256, 620);

    [SerializeField] private Image avatarMask;
    [SerializeField] private RawImage imageAvatar;
    [SerializeField] private RawImage modelAvatar;
    [SerializeField] private Camera avatarCamera;
    [SerializeField] private AvatarManager manager;
    private Tween _tallAvatarTween;
    public bool ChangeImage;

    private Vector3 _modelAvatarStartAnchoredPosition;
    /// <summary>
    /// Resolved in the field initializer, so the Locator request runs when the object is
    /// constructed, before Awake.
    /// </summary>
    private IDataModel dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
    
    protected override void Awake()
    {
        base.Awake();
        // Stored once so ShowAvatarModel can reset the offset before adding a race shift; without
        // the reset, shifts would add up over repeated calls.
        _modelAvatarStartAnchoredPosition = modelAvatar.rectTransform.anchoredPosition;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // LoadImage replaces the 4x4 size with the size of the decoded image.
        Texture2D tex = new Texture2D(4,4, TextureFormat.ARGB32, false);
        byte[] imageBytes = DataModel.Character.LoadAvatar();
        if (imageBytes != null)
        {
            tex.LoadImage(imageBytes);
            // ShowAvatarImage also writes the texture back through SaveAvatar, encoded as PNG.
            ShowAvatarImage(tex);
        }
        else
        {
            ShowAvatarModel();
        }

        CheckThumbnail();
    }

    private void Update()
    {
        if (ChangeImage)
        {
            StartCoroutine(WaitThenChangeThumbnail());
            ShowAvatarModel();
            // Clearing the flag makes the switch and the rebuild happen once each time the flag is
            // set.
            ChangeImage = false;
        }
    }

    public void ShowAvatarModel()
    {
        SwitchMode(true);
        var character = DataModel.Character.GetCharacter();
        manager.Show(character);
        modelAvatar.rectTransform.anchoredPosition = _modelAvatarStartAnchoredPosition;
        // Race names are compared lower-case; droyne, hiver, chokari and vargr models move up by
        // 170, 180, 70 and 40 units, and every other race keeps the start position.
        if (character.Race.Name.ToLower() == "droyne")
        {
            modelAvatar.rectTransform.anchoredPosition += new Vector2(0, 170);
        } else if (character.Race.Name.ToLower() == "hiver")
        {
            modelAvatar.rectTransform.anchoredPosition += new Vector2(0, 180);
        } 
        else if (character.Race.Name.ToLower() == "chokari")
        {
            modelAvatar.rectTransform.anchoredPosition += new Vector2(0, 70);
        }
        else if (character.Race.Name.ToLower() == "vargr")
        {
            modelAvatar.rectTransform.anchoredPosition += new Vector2(0, 40);
        }
    }

    /// <summary>
    /// Only the first byte array is used; a list of three PNGs shows and saves pngBytes[0]. A null
    /// or empty list changes nothing.
    /// </summary>
    public void ShowAvatarImage(List<byte[]> pngBytes)
    {
        if (pngBytes != null && pngBytes.Count > 0)
        {
            Texture2D tex = new Texture2D(4,4, TextureFormat.RGBA32, false);
            tex.LoadImage(pngBytes[0]);
            imageAvatar.rectTransform.sizeDelta = X_UnityUI.CalcRawImageSize(tex, SMALL_MASK);
            imageAvatar.texture = tex;
            SwitchMode(false);
            DataModel.Character.SaveAvatar(pngBytes[0]);
        }
    }

    public void ShowAvatarImage(Texture2D texture)
    {
        if (texture != null)
        {
            imageAvatar.rectTransform.sizeDelta = X_UnityUI.CalcRawImageSize(texture, SMALL_MASK);
            imageAvatar.texture = texture;
            SwitchMode(false);
            DataModel.Character.SaveAvatar(texture.EncodeToPNG());
        }
    }

    public void ShowTallAvatar(bool becomeTall, bool animated)
    {
        // The tall or short mask applies only to the model; while the image is shown the call does
        // nothing, and SwitchMode keeps the image at SMALL_MASK.
        if (imageAvatar.gameObject.activeSelf) return;
        // A running tween is killed first, so a new size change does not compete with an
        // unfinished one.
        if (_tallAvatarTween != null)
            _tallAvatarTween.Kill();
        if (becomeTall)
        {
            if (animated)
                _tallAvatarTween = avatarMask.rectTransform.DOSizeDelta(LARGE_MASK, 0.4f)
                    .SetEase(Ease.InOutCirc);
            else
                avatarMask.rectTransform.sizeDelta = LARGE_MASK;
        }
        else
        {
            if (animated)
                _tallAvatarTween = avatarMask.rectTransform.DOSizeDelta(SMALL_MASK, 0.35f)
                    .SetEase(Ease.InOutCirc);
            else
                avatarMask.rectTransform.sizeDelta = SMALL_MASK;
        }
    }
    
    /// <summary>
    /// The avatar camera is active only in model mode, so the model is rendered only while it is
    /// shown.
    /// </summary>
    private void SwitchMode(bool showModel)
    {
        imageAvatar.gameObject.SetActive(!showModel);
        modelAvatar.gameObject.SetActive(showModel);
        avatarCamera.gameObject.SetActive(showModel);
        if (!showModel)
            avatarMask.rectTransform.sizeDelta = SMALL_MASK;
    }

    public RawImage GetImageAvatar()
    {
        return this.imageAvatar;
    }

    public RawImage GetModelAvatar()
    {
        return this.modelAvatar;
    }

    private void CheckThumbnail()
    {
        // Only the first child tagged both IMAGE and THUMBNAIL is checked.
        NonLicensedBinaryAsset thumbnail =
            dataModel.Character.RawCharacter.GetChildren<NonLicensedBinaryAsset>(AssetTag.IMAGE, AssetTag.THUMBNAIL)
                .FirstOrDefault();
        // If the thumbnail is the standard small image, then we should change it.
        if (thumbnail == null || thumbnail.Contents.Length < 4000) StartCoroutine(WaitThenChangeThumbnail());
    }

    public IEnumerator WaitThenChangeThumbnail()
    {
        Debug.Log("Thumbnail will be changed");
        // Wait five seconds before making the change, just to ensure the model is up and creatable
        yield return new WaitForSeconds(5f);
        ChangeThumbnail();
    }

    public void ChangeThumbnail()
    {
        // Existing thumbnail children are removed before anything is captured; if capture throws,
        // the catch only logs, and the character is saved without a thumbnail.
        Character ch = dataModel.Character.RawCharacter;
        foreach (var child in ch.GetChildren<NonLicensedBinaryAsset>(AssetTag.IMAGE, AssetTag.THUMBNAIL))
            ch.RemoveChild(child);
        
        try
        {
            // Checks which avatar is currently active, then gets the bytes from the active RawImage texture.
            RawImage imageAvatar = this.GetImageAvatar();
            RawImage modelAvatar = this.GetModelAvatar();
            if (imageAvatar != null  && imageAvatar.gameObject.activeSelf)
            {
                // ShowAvatarImage sets the image avatar's texture as a Texture2D, which is encoded
                // here as JPG.
                byte[] textureBytes = ((Texture2D) imageAvatar.texture).EncodeToJPG();
                Debug.Log("WE have an avatar image");
                RenderTexture.active = null;
                // image IS real image, AddTag(THUMBNAIL) means the image will be pulled as a thumbnail instead of a full image
                NonLicensedBinaryAsset thumbnail =
                    NonLicensedBinaryAsset.CreateFrom(textureBytes, DataManager.UserID,
                        AssetTag.THUMBNAIL, AssetTag.IMAGE);
                ch.AddChild(thumbnail);
            }
            else if (modelAvatar != null )
            {
                Debug.Log("WE have an avatar model");
                // ReadPixels copies from RenderTexture.active, so the active target is saved,
                // pointed at the model's render texture for the copy and restored afterwards.
                RenderTexture currentRenderTexture = RenderTexture.active;
                RenderTexture modelRenderTexture = (RenderTexture) modelAvatar.texture;

                Texture2D tempTexture =
                    new Texture2D(modelRenderTexture.width, modelRenderTexture.height);
                RenderTexture.active = modelRenderTexture;
                tempTexture.ReadPixels(new Rect(0, 0, modelRenderTexture.width, modelRenderTexture.height), 0, 0);
                tempTexture.Apply();
                
                // Each axis is scaled by the race factor: a 512x512 render of a hiver becomes
                // 307x307 at 0.6, and of a human 563x563 at 1.1.
                float[] scaleArray = GetRaceScalingFactor(ch.Race.Name);
                Texture2D scaledTexture = ScaleTexture(tempTexture, (int) (tempTexture.width * scaleArray[0]),  (int) (tempTexture.height * scaleArray[1]));
                scaledTexture.EncodeToPNG();
                RenderTexture.active = currentRenderTexture;
                Destroy(tempTexture);
                Destroy(scaledTexture);
                // gets the bytes to save
                byte[] bytes = scaledTexture.EncodeToPNG();
                RenderTexture.active = null;
                // IS image, thumbnail
                NonLicensedBinaryAsset model =
                    NonLicensedBinaryAsset.CreateFrom(bytes, DataManager.UserID,
                        AssetTag.THUMBNAIL, AssetTag.IMAGE);
                ch.AddChild(model);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Unable to obtain select image for Avatar: {e.Message}");
            Debug.LogError(e.StackTrace);
        }

        dataModel.Character.Save();
        Debug.Log("thumbnail changed");
    }

    /// <summary>
    /// Bilinear resampling in a single loop: pixel index px maps to column px % targetWidth and row
    /// px / targetWidth, and incX reduces to 1 / targetWidth. With a 200x200 target, px 250 gives
    /// column 50 and row 1, sampled at u 0.25 and v 0.005.
    /// </summary>
    private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++) {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
                incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }
    
    /// <summary>
    /// Unlisted races get 0.8; hiver 0.6, human 1.1, saurian 2, and chokari, droyne, aslan and bwap
    /// 1. Both entries of each pair are equal, so the aspect ratio is kept.
    /// </summary>
    private static float[] GetRaceScalingFactor(string currentRace)
    {
        if (currentRace.ToLower() == "hiver")
        {
            return new[] {0.6f, 0.6f};
        }
        else if (currentRace.ToLower() == "human")
        {
            return new[] {1.1f, 1.1f};
        }
        else if (currentRace.ToLower() == "saurian")
        {
            return new[] {2f, 2f};
        }
        else if (currentRace.ToLower() == "chokari" || currentRace.ToLower() == "droyne" || currentRace.ToLower() == "aslan" 
            || currentRace.ToLower() == "bwap")
        {
            return new[] {1f, 1f};
        }
        else
        {
            return new[] {0.8f, 0.8f};
        }
    }
}
