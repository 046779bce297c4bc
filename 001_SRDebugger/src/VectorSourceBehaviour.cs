/*
 * Abstract component base exposing a read-only vector Output and Color.
 */
using UnityEngine;

public abstract class VectorSourceBehaviour : MonoBehaviour
{

    public abstract Vector3 Output { get;}

    public abstract Color Color { get;}
}
