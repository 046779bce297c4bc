/*
 * Places the avatar-editing camera at a default local pose, then adjusts it for a few races named
 * by debugRace.
 */
using RPGSuiteUnityFramework.CharacterAvatars;
using UnityEngine;

public class IsolatedAvatarCameraController : MonoBehaviour
{
    //Character animation editing camera
    public void OnAvatarChanged(AvatarManager avatarManager)
    {
        // Resets to the default first, so a race not listed here never keeps an earlier race's
        // offset.
        transform.localPosition = new Vector3(0, 1, 2);
        transform.localEulerAngles = new Vector3(0, 180, 0);
        if (avatarManager.debugRace.ToLower() == "hiver")
        {
            transform.localPosition = new Vector3(0, 0.7F, 2.5F);
        }
        else if (avatarManager.debugRace.ToLower() == "chokari")
        {
            // Chokari is the only case that also tilts the camera; the other overrides change
            // position only.
            transform.localEulerAngles = new Vector3(15.576F, 180, 0);
            transform.localPosition = new Vector3(0, 1.68F, 2.248F);
        }
        else if (avatarManager.debugRace.ToLower() == "saurian")
        {
            transform.localPosition = new Vector3(0, 1.07F, 2.5F);
        }
    }
}
