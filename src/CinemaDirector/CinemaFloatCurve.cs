/*
 * Drives an Animator float parameter on the actor from From to To across the item's duration.
 * Trigger writes From, UpdateTime interpolates by elapsed time, and End writes To. Each call looks
 * up the first Animator in the actor's children and does nothing if there is none.
 */
using System;
using CinemaDirector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Set Float(Time)", CutsceneItemGenre.ActorItem, CutsceneItemGenre.MecanimItem)]
	public class CinemaFloatCurve : CinemaActorAction
	{

        public string FloatName;

        public float From;

        public float To = 1.0f;

		//Called when the Cue is ended.
		public override void End(GameObject actor)
		{
			Animator animator = actor.GetComponentInChildren<Animator>();
            if (animator == null)
                return;
            animator.SetFloat(FloatName, To);
		}
		
		//Called when the Cue is triggered.
		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponentInChildren<Animator>();
            if (animator == null)
                return;
            animator.SetFloat(FloatName, From);
		}
			
		//Called per frame while the Cue is active.
		public override void UpdateTime(GameObject actor, float time, float deltaTime)
		{
            Animator animator = actor.GetComponentInChildren<Animator>();
            if (animator == null)
                return;

            // Mathf.Lerp clamps t to 0..1. With duration 2, time 1 gives the midpoint, and any
            // time past the duration holds at To.
            float t = time / this.duration;
            animator.SetFloat(FloatName, Mathf.Lerp(From, To, t));
		}
			
	}
}
