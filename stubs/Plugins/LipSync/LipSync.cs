// Stand-in for the Rogo Digital LipSync plug-in (not rebuilt here): keeps a clip's timing only; no mouth shapes are posed.
using UnityEngine;

namespace RogoDigital.Lipsync
{
	public class LipSyncData : ScriptableObject
	{
		public float length;
	}

	public class LipSync : MonoBehaviour
	{
		public bool isPlaying;
		float timeLeft;

		public void Play(LipSyncData data)
		{
			isPlaying = true;
			timeLeft = data.length;
		}

		void Update()
		{
			if (isPlaying && (timeLeft -= Time.deltaTime) <= 0f)
				isPlaying = false;
		}
	}
}
