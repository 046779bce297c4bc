using System;
using System.Collections;
using SimpleFileBrowser;
using UnityEngine;

/// <summary>
/// Picks an image file from disk through the file browser dialog and loads it into a texture.
/// </summary>
public class ImagePickerFileBrowser : MonoBehaviour, IImagePicker
{
    /// <summary>
    /// onLoaded gets null when the dialog is cancelled or the file is no image.
    /// </summary>
    public void PickImageFromDisk(Action<Texture2D> onLoaded)
    {
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Images", ".jpg", ".png", ".jpeg"));
        FileBrowser.SetDefaultFilter("Images");
        StartCoroutine(PickCoroutine(onLoaded));
    }

    private IEnumerator PickCoroutine(Action<Texture2D> onLoaded)
    {
        yield return FileBrowser.WaitForLoadDialog(false, false, null, "Load Image", "Load");

        Texture2D texture = null;
        if (FileBrowser.Success && FileBrowser.Result.Length > 0)
        {
            texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            if (!texture.LoadImage(FileBrowserHelpers.ReadBytesFromFile(FileBrowser.Result[0])))
            {
                texture = null;
            }
        }
        onLoaded?.Invoke(texture);
    }
}
