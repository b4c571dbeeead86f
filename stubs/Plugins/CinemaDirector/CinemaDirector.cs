// Stand-in for the Cinema Director plug-in (not rebuilt here): a cutscene plays over time, running the actor actions beneath it.
using System;
using UnityEngine;

namespace CinemaDirector
{
	public enum CutsceneItemGenre { ActorItem, MecanimItem }

	[AttributeUsage(AttributeTargets.Class)]
	public class CutsceneItemAttribute : Attribute
	{
		public string Category;
		public string Label;
		public CutsceneItemGenre[] Genres;

		public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres)
		{
			Category = category;
			Label = label;
			Genres = genres;
		}
	}

	public abstract class CinemaActorAction : MonoBehaviour
	{
		public float Firetime;
		public float duration;
		// The actor this action drives, set on the action itself in this stand-in.
		public GameObject Actor;
		internal bool triggered, ended;

		public virtual void Trigger(GameObject actor) { }
		public virtual void UpdateTime(GameObject actor, float time, float deltaTime) { }
		public virtual void End(GameObject actor) { }
	}

	public class Cutscene : MonoBehaviour
	{
		public float Duration;
		public float RunningTime;
		bool playing;

		public void Play()
		{
			if (playing)
				return;
			playing = true;
			RunningTime = 0f;
			foreach (CinemaActorAction a in GetComponentsInChildren<CinemaActorAction>())
				a.triggered = a.ended = false;
		}

		// Each frame moves the clock on; an action triggers at its Firetime, updates with the time since
		// then, and ends once Firetime + duration is reached. The cutscene stops after Duration.
		void Update()
		{
			if (!playing)
				return;
			RunningTime = Mathf.Min(RunningTime + Time.deltaTime, Duration);
			foreach (CinemaActorAction a in GetComponentsInChildren<CinemaActorAction>())
			{
				if (a.ended || RunningTime < a.Firetime)
					continue;
				if (!a.triggered)
				{
					a.triggered = true;
					a.Trigger(a.Actor);
				}
				float end = a.Firetime + a.duration;
				a.UpdateTime(a.Actor, Mathf.Min(RunningTime, end) - a.Firetime, Time.deltaTime);
				if (RunningTime >= end)
				{
					a.ended = true;
					a.End(a.Actor);
				}
			}
			if (RunningTime >= Duration)
				playing = false;
		}
	}
}
