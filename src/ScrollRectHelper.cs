using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectHelper : MonoBehaviour
{
	/// <summary>
	/// Row count used when auto is off, for content whose child objects do not match the visible
	/// rows.
	/// </summary>
	public int FixedCount;

	private ScrollRect scrollrect;
	private Coroutine scrollRoutine;
	private float velocityref;

	public float AnimationTime = 0.4f;
	public bool auto = true;

	void Awake()
	{
		scrollrect = this.GetComponent<ScrollRect>();
	}

	public void SetSelectedItem(int index)
	{
		var count = 0;
		if (auto)
		{
			foreach (Transform child in scrollrect.content.transform)
			{
				if (child.gameObject.activeSelf)
				{
					count++;
				}
			}
		}
		else
		{
			count = FixedCount;
		}
		// Index 0 maps to 1, the top, because a normalized vertical position of 1 is the top. With
		// 5 rows, index 1 maps to 0.75.
		var targetpos = 1.0f - TUtilities.MapValue(index, 0, count - 1, 0.0f, 1.0f);
		
		// Stops any running scroll so two animations never fight over the position.
		if(scrollRoutine != null)
			StopCoroutine(scrollRoutine);
		scrollRoutine = StartCoroutine(SetScrollPositionAnimation(targetpos, AnimationTime));
		
	}

	private IEnumerator SetScrollPositionAnimation(float targetpos, float time)
	{
		velocityref = 0.0f;
		float lastpos = float.NaN;
		// Stops within 0.01 of the target, because SmoothDamp approaches it without reaching it
		// exactly, or when the position stayed put since the last frame (content shorter than the
		// view, or clamped short of the target).
		while (Math.Abs(scrollrect.verticalNormalizedPosition - targetpos) > 0.01f && scrollrect.verticalNormalizedPosition != lastpos)
		{
			lastpos = scrollrect.verticalNormalizedPosition;
			scrollrect.verticalNormalizedPosition = Mathf.SmoothDamp(scrollrect.verticalNormalizedPosition, targetpos, ref velocityref, time);
			yield return new WaitForEndOfFrame();
		}
	}

}
