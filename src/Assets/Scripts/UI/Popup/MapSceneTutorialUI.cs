/*
 * Shows a list of tutorial strings one at a time over a dimmed background. SetTutorialDescription
 * stores the list and shows the first entry; each OnCloseTutorialUI shows the next. Past the end,
 * the widget is faded out and the dim is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Script for tutorial window of MenuScene
/// </summary>
public class MapSceneTutorialUI : MonoBehaviour
{    
	// Dimmed background
    public GameObject dimmedObject;
    
    // Text
    public UILabel itemDescLabel;
    public UISprite narratorSprite;
    /// <summary>
    /// Index of the next string to show; it is advanced after each display.
    /// </summary>
    private int descIndex;
    private UIWidget widget;
    private List<string> _descList;

    #region MonoBehaviour
	// Use this for initialization
    void Awake()
    {
        widget = gameObject.GetComponent<UIWidget>();
    }

    void Start()
	{
	    widget.alpha = 0;
        dimmedObject.SetActive(false);
    }
    
    // Update is called once per frame
	void Update ()
    {
		
	}
	#endregion // MonoBehaviour

    public void OnCloseTutorialUI()
    {
        // SetTutorialDescription must have been called first so that _descList exists.
        ShowTutorial(descIndex);
    }

    public void SetTutorialDescription(List<string> descList)
    {        
        _descList = descList;
        descIndex = 0;
        ShowTutorial(descIndex);
    }

    void ShowTutorial(int index)
    {
        // With three strings, indexes 0 to 2 are displayed and the fourth close hides the window.
        if (_descList.Count <= index)
        {
            widget.alpha = 0;
            dimmedObject.SetActive(false);
            return;
        }
        
        string desc = _descList[index];
        itemDescLabel.text = desc;
        itemDescLabel.color = Color.white;

        narratorSprite.spriteName = "G_H3";
	    
	    widget.alpha = 1;
        dimmedObject.SetActive(true);
        descIndex++;
    }
}
