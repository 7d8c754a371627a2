/*
 * Shows tutorial overlays as children of this view. It follows the ActionType of each tutorial
 * that is not yet finished, loads a prefab when a tutorial starts and removes all overlays when
 * one finishes. Tutorials already "Started" when Subscribe runs are shown at once, since the
 * subscription only reports later changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Melsatra;
using VELTEVEX.Business;
using Object = UnityEngine.Object;

namespace VELTEVEX.Views
{
    public class TutorialListView : BaseUIView
    {
        public void Init()
        {
            Subscribe();
        }

        public void Subscribe()
        {
            foreach (KeyValuePair<string, UserTutorial> tutorialPair in UserService.UserTutorialDict)
            {
                UserTutorial userTutorial = tutorialPair.Value;
                if (userTutorial.ActionType != "Finished")
                {
                    // Each unfinished tutorial is passed as the callback argument, so
                    // OnActionTypeChanged knows which one changed.
                    AddDisposable(PropertyWeakSubscription.Subscribe<UserTutorial, string>(userTutorial, () => userTutorial.ActionType, OnActionTypeChanged, userTutorial));
                    if (userTutorial.ActionType == "Started") UpdateTutorial(userTutorial);
                }
            }
        }

        public void OnActionTypeChanged(object userTutorial)
        {
            UpdateTutorial(userTutorial as UserTutorial);
        }

        public void UpdateTutorial(UserTutorial userTutorial)
        {
            if (userTutorial.ActionType == "Finished")
            {
                // A finished tutorial destroys every child of this view, not only its own overlay.
                foreach (Transform child in transform)
                {
                    Object.Destroy(child.gameObject);
                }
            }
            else if (userTutorial.ActionType == "Started")
            {
                // The prefab is found by tutorial name under Resources/Views/UI/Tutorial; a
                // missing prefab only logs a warning.
                GameObject tutorialPrefab = Resources.Load("Views/UI/Tutorial/" + userTutorial.TutorialName) as GameObject;
                if (tutorialPrefab != null)
                {
                    GameObject tutorialObject = Object.Instantiate(tutorialPrefab);
                    RectTransform tutorialTransform = tutorialObject.GetComponent<RectTransform>();
                    tutorialTransform.SetParent(transform);
                    // Zero offsets stretch the overlay to fill this view's rect.
                    tutorialTransform.anchoredPosition = Vector2.zero;
                    tutorialTransform.offsetMax = Vector2.zero;
                    tutorialTransform.offsetMin = Vector2.zero;
                    tutorialObject.transform.localScale = Vector3.one;
                    tutorialObject.GetComponent<TutorialView>().Init(userTutorial.TutorialName);
                }
                else
                {
                    Debug.LogWarning("no prefab found for tutorial " + userTutorial.TutorialName);
                }
            }
            // HUD and main menu are notified after any change, including ActionType values other
            // than "Started" and "Finished".
            ViewManager.HUDView.OnTutorialUpdate();
            ViewManager.MainMenuView.OnTutorialUpdate();
        }
    }
}
