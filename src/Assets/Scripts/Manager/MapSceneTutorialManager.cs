/*
 * Loads tutorial steps from a CSV into an index lookup, then runs them as a chain driven by
 * notifications. StartTutorial schedules step 1 through a coroutine that waits out the step's
 * real-time StartDelay. ProcessTutorial then spawns the matching UI and sends a Started
 * notification, whose handler records the step as in progress and may schedule OnStartedNextIndex.
 * Finishing a step (CompleteCurrentTutorial, or MakeTutorialEnd without ActionData) sends
 * Finished, whose handler drops the step and schedules OnFinishedNextIndex, or
 * OnFinishedOtherNextIndex when a question was answered "no". Initialize, called from Awake, must
 * run before StartTutorial so the lookup and observers exist.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapSceneTutorialManager : SceneSingleton<MapSceneTutorialManager> {
  private List<TutorialData> tutorialDataList;
  /// <summary>
  /// Keyed by Index; when the CSV repeats an index, the first row read wins and later ones stay
  /// only in tutorialDataList.
  /// </summary>
  private Dictionary<int, TutorialData> tutorialDataDict = new Dictionary<int, TutorialData>();

  /// <summary>
  /// Turned off and saved once a TutorialEnd step starts; Awake reloads it, so later scenes start
  /// with it off.
  /// </summary>
  public bool tutorialMode = true;

  public GameObject tutorialDialogueUiSample;
  public GameObject tutorialButtonGuideUiSample;
  public GameObject tutorialQuestionDialogueUiSample;

  public GameObject uiParent;

  string tutorialFileName;
  /// <summary>
  /// Steps that have started but not finished, mapped to the UI they spawned; the value is null for
  /// a step that spawned none, such as TutorialEnd.
  /// </summary>
  Dictionary<TutorialData, GameObject> processingTutorialDataDict = new Dictionary<TutorialData, GameObject>();

  public void Awake() {
    // Storage key under which tutorialMode is saved and loaded.
    tutorialFileName = "tutorial.map.file.name";
    // No saved value means the tutorial has never ended, so it starts on.
    if (Utility.isValueStored(tutorialFileName) == false) {
      tutorialMode = true;
    }
    else {
      tutorialMode = Utility.loadValue<bool>(tutorialFileName);
    }

    Initialize();
  }

  void Start() {
    // Start runs after Awake, so the in-progress map begins empty once the data and observers are
    // set up.
    Reset();
  }

  void Update() {
  }

  public void Reset() {
    processingTutorialDataDict.Clear();
  }

  public void Initialize() {
    CreateTutorialData();

    NotificationCenter notificationCenter = SceneSingleton<NotificationCenter>.Instance;
    if (notificationCenter != null) {
      // The handlers registered here drive every step after the first; without them the chain
      // stops after StartTutorial's step.
      notificationCenter.AddObserver(On_TutorialManager_Tutorial_Started, Message.TutorialManager_Tutorial_Started);
      notificationCenter.AddObserver(On_TutorialManager_Tutorial_Finished, Message.TutorialManager_Tutorial_Finished);
    }
  }

  private void CreateTutorialData() {
    // Keeps a repeated Initialize from rereading the CSV and refilling the lookup.
    if (tutorialDataList != null) {
      return;
    }

    tutorialDataList = CSVReader.Read<TutorialData>("CSV/rawMapTutorialData");

    for (int i = 0; i < tutorialDataList.Count; ++i) {
      var td = tutorialDataList[i];
      if (!tutorialDataDict.ContainsKey(td.Index)) {
        tutorialDataDict.Add(td.Index, td);
      }
    }
  }

  public List<TutorialData> GetProcessingTutorialDataList() {
    // ToList copies the keys, so the loops in ProcessTutorial can iterate even if OK handlers they
    // trigger change the dictionary.
    return processingTutorialDataDict.Keys.ToList<TutorialData>();
  }

  ////////////////////////////////////////////////////////////////////////////////
  public void StartTutorial() {
    // The chain always begins at Index 1; the dictionary indexer throws KeyNotFoundException if
    // the CSV has no such row.
    int index = 1;
    var td = tutorialDataDict[index];
    // Started by name, so the step is passed as an object and cast back inside the coroutine.
    StartCoroutine("ProcessTutorialCoroutine", td);
  }

  protected void ProcessTutorial(TutorialData tutorialData) {
    if (tutorialData == null) {
      return;
    }

    GameObject uiObject = null;
    
    // Before a new dialogue appears, every dialogue still in progress is closed as if the player
    // pressed OK.
    if (tutorialData.Type == TutorialType.Type_Dialogue) {
      var processingDataList = GetProcessingTutorialDataList();
      foreach (var processingData in processingDataList) {
        if (processingData.Type == TutorialType.Type_Dialogue) {
          GameObject go = processingTutorialDataDict[processingData];
          if (go != null) {
            TutorialDialogUI dialogUi = go.GetComponent<TutorialDialogUI>();
            if (dialogUi != null) {
              dialogUi.OnOkButtonClicked();
            }
          }
        }
      }
      uiObject = CreateDialogue(tutorialData);
    }
    else if (tutorialData.Type == TutorialType.Type_GuideButton) {
      uiObject = MakeButtonGuide(tutorialData);
    }
    else if (tutorialData.Type == TutorialType.Type_TutorialEnd) {
    }
    else if (tutorialData.Type == TutorialType.Type_QuestionDialogue) {
      var processingDataList = GetProcessingTutorialDataList();
      foreach (var processingData in processingDataList) {
        if (processingData.Type == TutorialType.Type_Dialogue) {
          GameObject go = processingTutorialDataDict[processingData];
          if (go != null) {
            TutorialDialogUI dialogUi = go.GetComponent<TutorialDialogUI>();
            if (dialogUi != null) {
              dialogUi.OnOkButtonClicked();
            }
          }
        }
      }
      uiObject = CreateQuestionDialogue(tutorialData);
    }

    {
      Dictionary<string, object> userInfo = new Dictionary<string, object>();
      userInfo.Add("tutorialData", tutorialData);

      if (uiObject != null) {
        userInfo.Add("uiObject", uiObject);
      }

      SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.TutorialManager_Tutorial_Started, userInfo);
    }
  }

  IEnumerator ProcessTutorialCoroutine(object obj) {
    var tutorialData = (TutorialData)obj;
    if (tutorialData != null) {
      // WaitForSecondsRealtime ignores Time.timeScale, so the delay still elapses while game time
      // is paused.
      yield return new WaitForSecondsRealtime(tutorialData.StartDelay);
      ProcessTutorial(tutorialData);
    }
  }

  GameObject CreateDialogue(TutorialData tutorialData) {
    // With no prefab assigned, no UI is made and the step is still announced with no uiObject
    // entry.
    if (tutorialDialogueUiSample == null) {
      return null;
    }

    TutorialDialogUI obj = GameObjectPool.Instantiate<TutorialDialogUI>(tutorialDialogueUiSample);
    // The copy is placed under uiParent with its local transform reset, so it sits at the parent's
    // origin at unit scale.
    obj.transform.parent = uiParent.transform;
    obj.transform.localScale = Vector3.one;
    obj.transform.localPosition = Vector3.zero;
    obj.transform.localRotation = Quaternion.identity;
    obj.SetTutorialData(tutorialData);

    return obj.gameObject;
  }

  GameObject CreateQuestionDialogue(TutorialData tutorialData) {
    if (tutorialQuestionDialogueUiSample == null) {
      return null;
    }

    var obj = GameObjectPool.Instantiate<TutorialQuestionDialogUI>(tutorialQuestionDialogueUiSample);
    obj.transform.parent = uiParent.transform;
    obj.transform.localScale = Vector3.one;
    obj.transform.localPosition = Vector3.zero;
    obj.transform.localRotation = Quaternion.identity;
    obj.SetTutorialData(tutorialData);

    return obj.gameObject;
  }

  GameObject MakeButtonGuide(TutorialData tutorialData) {
    TutorialButtonGuideUI obj = GameObjectPool.Instantiate<TutorialButtonGuideUI>(tutorialButtonGuideUiSample);
    obj.transform.parent = uiParent.transform;
    obj.transform.localScale = Vector3.one;
    obj.transform.localPosition = Vector3.zero;
    obj.transform.localRotation = Quaternion.identity;
    obj.SetTutorialData(tutorialData);

    return obj.gameObject;
  }

  /// <summary>
  /// With ActionData set, only a reward popup is requested and no Finished notification is sent
  /// here; with null or empty ActionData the step finishes at once.
  /// </summary>
  public void MakeTutorialEnd(TutorialData tutorialData) {
    if (!string.IsNullOrEmpty(tutorialData.ActionData)) {
      Dictionary<string, object> userInfo = new Dictionary<string, object>();
      userInfo.Add("tutorialData", tutorialData);
      SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_TutorialReward_Popup, userInfo);
    }
    else {
      Dictionary<string, object> userInfo = new Dictionary<string, object>();
      userInfo.Add("tutorialData", tutorialData);
      SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.TutorialManager_Tutorial_Finished, userInfo);
    }
  }
  ////////////////////////////////////////////////////////////////////////////////

  public void AlertInvalidInput(TutorialData tutorialData) {
    if (tutorialData == null) {
      return;
    }

    if (!processingTutorialDataDict.ContainsKey(tutorialData)) {
      return;
    }

    GameObject go = processingTutorialDataDict[tutorialData];
    if (tutorialData.Type == TutorialType.Type_GuideButton) {
      TutorialButtonGuideUI buttonGuideUi = go.GetComponent<TutorialButtonGuideUI>();
      if (buttonGuideUi != null) {
        buttonGuideUi.ShowAlertAnimation();
      }
    }
  }

  /// <summary>
  /// Finishing goes through the notification, so the Finished handler does the cleanup and ignores
  /// a step that is not in progress.
  /// </summary>
  public void CompleteCurrentTutorial(TutorialData tutorialData) {
    if (tutorialData == null) {
      return;
    }

    Dictionary<string, object> userInfo = new Dictionary<string, object>();
    userInfo.Add("tutorialData", tutorialData);
    SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.TutorialManager_Tutorial_Finished, userInfo);
  }

  protected void On_TutorialManager_Tutorial_Started(Notification notification) {
    var tutorialData = (TutorialData)notification.userInfo["tutorialData"];

    GameObject uiObject = null;
    if (notification.userInfo.Contains("uiObject")) {
      uiObject = (GameObject)notification.userInfo["uiObject"];
    }

    if (tutorialData != null) {
      // A step that is already in progress keeps its first UI object; a repeated Started does not
      // replace it.
      if (!processingTutorialDataDict.ContainsKey(tutorialData)) {
        processingTutorialDataDict.Add(tutorialData, uiObject);
      }

      if (tutorialData.Type == TutorialType.Type_TutorialEnd) {
        tutorialMode = false;
        Utility.saveValue<bool>(tutorialFileName, tutorialMode);
      }
      else if (tutorialData.Type == TutorialType.Type_GuideButton) {
        // The scroll view stays off while a button guide is shown and is turned back on when that
        // step finishes.
        SceneSingleton<MapSceneManager>.Instance.ActiveScrollView(false);
      }

      // Index 0 means no next step, and an index missing from the lookup also ends the chain; this
      // link fires as soon as the step starts, so the next step can appear while this one is still
      // shown.
      if (tutorialData.OnStartedNextIndex != 0 && tutorialDataDict.ContainsKey(tutorialData.OnStartedNextIndex)) {
        TutorialData nextTutorialData = tutorialDataDict[tutorialData.OnStartedNextIndex];
        StartCoroutine("ProcessTutorialCoroutine", nextTutorialData);
      }
    }
  }

  protected void On_TutorialManager_Tutorial_Finished(Notification notification) {
    TutorialData tutorialData = (TutorialData)notification.userInfo["tutorialData"];
    if (tutorialData != null) {
      // A step not in progress is ignored, so a duplicate Finished neither reports the event nor
      // advances the chain twice.
      if (!processingTutorialDataDict.ContainsKey(tutorialData)) {
        return;
      }

      SceneSingleton<EventTrackingManager>.Instance.EventTutorial(tutorialData.Index);

      GameObject uiObject = processingTutorialDataDict[tutorialData];
      processingTutorialDataDict.Remove(tutorialData);

      int nextIndex = tutorialData.OnFinishedNextIndex;

      if (tutorialData.Type == TutorialType.Type_GuideButton) {
        TutorialButtonGuideUI buttonGuideUi = uiObject.GetComponent<TutorialButtonGuideUI>();
        if (buttonGuideUi != null) {
          buttonGuideUi.CompleteTutorial();
        }
        SceneSingleton<MapSceneManager>.Instance.ActiveScrollView(true);
      }
      else if (tutorialData.Type == TutorialType.Type_QuestionDialogue) {
        // Any action other than "no" keeps OnFinishedNextIndex: with OnFinishedNextIndex 12 and
        // OnFinishedOtherNextIndex 15, "yes" leads to step 12 and "no" to step 15.
        var action = notification.userInfo["action"] as string;
        if (action.Equals("no")) {
          nextIndex = tutorialData.OnFinishedOtherNextIndex;
        }
      }

      // Same end-of-chain rule as the Started link: 0 or an unknown index starts nothing.
      if (nextIndex != 0 && tutorialDataDict.ContainsKey(nextIndex)) {
        TutorialData nextTutorialData = tutorialDataDict[nextIndex];
        StartCoroutine("ProcessTutorialCoroutine", nextTutorialData);
      }
    }
  }
}
