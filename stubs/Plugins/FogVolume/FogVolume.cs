// Stand-in for the Fog Volume plug-in (not rebuilt here): holds the fog settings Skydome writes.
using UnityEngine;

public class FogVolume : MonoBehaviour
{
	public Color FogColor;
	public float Visibility;
}
