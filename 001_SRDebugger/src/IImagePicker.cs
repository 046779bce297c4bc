/*
 * Contract for picking an image from disk, handed back through an Action<Texture2D> callback
 * rather than returned.
 */
using System;
using UnityEngine;

public interface IImagePicker
{
    void PickImageFromDisk(Action<Texture2D> onLoaded);
}
