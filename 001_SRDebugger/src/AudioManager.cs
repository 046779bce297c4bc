using UIAGERTHRUST.Audio;
using UnityEngine;

/// <summary>
/// Plays the app's sounds: each MsgPlaySound plays the clip assigned to its ClipID once.
/// </summary>
public class AudioManager : MonoBehaviour
{
    [SerializeField] private AudioClip _uiTap;
    [SerializeField] private AudioClip _gameMusic;

    private AudioSource _source;

    private void Awake()
    {
        _source = gameObject.AddComponent<AudioSource>();
        Hub.H.Subscribe<MsgPlaySound>(OnPlaySound);
    }

    private void OnDestroy()
    {
        Hub.H.Unsubscribe<MsgPlaySound>(OnPlaySound);
    }

    private void OnPlaySound(MsgPlaySound msg)
    {
        AudioClip clip = ClipFor(msg.Clip);
        // An id with no clip assigned plays nothing.
        if (clip != null)
        {
            _source.PlayOneShot(clip);
        }
    }

    private AudioClip ClipFor(ClipID id)
    {
        switch (id)
        {
            case ClipID.UiTap:
                return _uiTap;
            case ClipID.GameMusic:
                return _gameMusic;
        }
        return null;
    }
}
