using UnityEngine;

/// <summary>
/// Sets one axis of a transform's position and keeps the other two; each also works as an
/// extension method.
/// </summary>
public static class X_GameObject
{
    public static void SetPositionZ(this Transform self, float z)
    {
        Vector3 position = self.position;
        position.z = z;
        self.position = position;
    }

    public static void SetLocalPositionX(this Transform self, float x)
    {
        Vector3 position = self.localPosition;
        position.x = x;
        self.localPosition = position;
    }

    public static void SetLocalPositionY(this Transform self, float y)
    {
        Vector3 position = self.localPosition;
        position.y = y;
        self.localPosition = position;
    }
}
