using UnityEngine;

/// <summary>
/// Names the footstep surface of this object's collider. FootstepSounds passes the name through
/// WorldSurfaces.TextureNameToSurfaceName, so it only needs to contain a keyword, e.g. "Wood".
/// </summary>
public class Surface : MonoBehaviour
{
    public string surfaceName = "Forest";
}
