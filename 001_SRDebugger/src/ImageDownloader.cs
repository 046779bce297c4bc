using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads a PNG or JPEG from a web address into a texture. A new Load stops the one still
/// running on this component, so only the latest result arrives.
/// </summary>
public class ImageDownloader : MonoBehaviour
{
    private Coroutine _running;

    /// <summary>
    /// onLoaded gets the texture, or null when the request fails or the data is no image.
    /// </summary>
    public void Load(string url, Action<Texture2D> onLoaded)
    {
        if (_running != null)
        {
            StopCoroutine(_running);
        }
        _running = StartCoroutine(Download(url, onLoaded));
    }

    private IEnumerator Download(string url, Action<Texture2D> onLoaded)
    {
        Texture2D texture = null;
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("Image download failed: " + url + " " + request.error);
            }
            else
            {
                texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                if (!texture.LoadImage(request.downloadHandler.data))
                {
                    texture = null;
                }
            }
        }
        _running = null;
        onLoaded?.Invoke(texture);
    }
}
