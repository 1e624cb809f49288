/*
 * Shows construction progress by coloring the gauge images: those before the step index turn green
 * and the rest white.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConstructionGauge : MonoBehaviour 
{
	public List<Image> gaugeStepList;

	void Start () 
	{
		
	}

	void Update () 
	{
		
	}

	public void SetStep(int step)
	{
		for(int i=0;i<this.gaugeStepList.Count;i++)
		{
			Image img = this.gaugeStepList[i];
			// For step 2, images 0 and 1 are green; a step of 0 or less leaves all white.
			if (i < step)
			{
				img.color = Color.green;
			}
			else
			{
				img.color = Color.white;
			}
		}
	}
}
