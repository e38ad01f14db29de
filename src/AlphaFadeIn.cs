/*
 * Fades the draw calls found under the owning control from transparent to opaque over a quarter
 * second, starting on the first update. Update returns true while the fade runs or is paused by a
 * hidden branch, and false once it has finished.
 */
using System.Collections.Generic;
using UnityEngine;
using Priralin;
public class AlphaFadeIn : UIControlHandler
{
	protected const float totalFadeTime = 0.25f;
	protected List<UIControl_DrawCall> allDrawCalls = null;
	protected float fadeTimeLeft = 0f;
	protected bool firstUpdate = true;
	
	public override bool Update ()
	{
		UpdateInit();
		return UpdateAlphaValues();
	}
	
	virtual protected bool UpdateAlphaValues()
	{
		// While the owner's branch is hidden, the fade pauses: it returns true without consuming
		// any fade time.
		if(!owner.BranchVisible())
		{
			return true;
		}
		if(fadeTimeLeft > 0f && allDrawCalls != null)
		{
			fadeTimeLeft -= Mathf.Max(Time.deltaTime, 0f);
			// Example: 0.1 s in, 0.15 s is left, so alpha is 1 - 0.15/0.25 = 0.4. Once the time
			// left drops below zero, Min clamps alpha to 1.
			float a = Mathf.Min(1f - (fadeTimeLeft/totalFadeTime), 1f);
			foreach(UIControl_DrawCall dc in allDrawCalls)
			{
				GameObject o = dc.GetGameObject();
				
				if(o!=null && o.renderer!=null && o.renderer.material!=null)
				{					
					Color c = o.renderer.material.color;
					c.a = a;
					o.renderer.material.color = c;
				}
			}
		}
		else
		{
			return false;
		}
		return true;
	}
	
	virtual protected void UpdateInit()
	{
		// Only container owners get a fade. For any other owner, fadeTimeLeft stays 0 and
		// UpdateAlphaValues returns false from the start.
		if(firstUpdate && owner is UIControl_Container)
		{
			UIControl_Container c = owner as UIControl_Container;
			allDrawCalls = c.FindControls<UIControl_DrawCall>(null, true);
			if(owner is UIControl_DrawCall)
			{
				allDrawCalls.Add(owner as UIControl_DrawCall);
			}
			fadeTimeLeft = totalFadeTime;
			firstUpdate = false;
		}
	}
}
