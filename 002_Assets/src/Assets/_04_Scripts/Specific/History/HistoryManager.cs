/*
 * Runs the game history panel. It builds a name-to-object lookup from two parallel inspector
 * arrays and parents history entries into one of two content containers, chosen by the wide-screen
 * flag. It slides the panel in and out with a tweener. Entry scripts reach it through
 * HistoryManager.Instance and call ProfileHelperFunction to fill an avatar and its coloured ring
 * from the current game data. Start builds the lookup, and Init sizes the wide-screen view
 * depending on the Investors optional rule.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using ChaosLogic.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._04_Scripts.Specific.History
{
    public class HistoryManager : zfMonoBehaviourSingleton<HistoryManager>
    {
        [SerializeField] private Transform Content;

        [SerializeField] private RectTransform wideScreenScrollView;
        [SerializeField] private RectTransform wideScreenContent;
        /// <summary>
        /// Parallel to HistoryObjects: the name at index i keys the object at index i, and Start
        /// throws if the two lengths differ.
        /// </summary>
        [SerializeField] private string[] HistoryObjectNames;
        [SerializeField] private GameObject[] HistoryObjects;
        /// <summary>
        /// Null until Start runs; a repeated name keeps the object from its last index, because the
        /// indexer overwrites.
        /// </summary>
        public Dictionary<string, GameObject> HistoryObjectDict;

        /// <summary>
        /// Starts true, so the first ToggleView calls Show.
        /// </summary>
        private bool hidden = true;

        public void Start()
        {
            if (HistoryObjectNames.Length != HistoryObjects.Length)
            {
                throw new Exception("Not the same length for the dictionary!");
            }

            HistoryObjectDict = new Dictionary<string, GameObject>();
            for (int i = 0; i < HistoryObjectNames.Length; i++)
            {
                HistoryObjectDict[HistoryObjectNames[i]] = HistoryObjects[i];
            }

            // Empties the active container so the history list starts with no leftover children.
            Clear();
        }

        public void Clear()
        {
            // Only the container for the current screen mode is emptied; the other keeps its
            // children. Destroy takes effect at the end of the frame, so the children stay under
            // the transform until then.
            if (WideScreenScaleController.@_.IsWideScreen)
            {
                foreach (Transform child in wideScreenContent)
                {
                    Destroy(child.gameObject);
                }
            }
            else
            {
                foreach (Transform child in Content)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        public void AddElement(GameObject historyObject)
        {
            // SetParent keeps the world transform by default, which changes the local scale under
            // the new parent; the reset makes the entry take the container's scale.
            historyObject.transform.SetParent(WideScreenScaleController.@_.IsWideScreen ? wideScreenContent : Content);
            historyObject.transform.localScale = Vector3.one;
        }

        public void ProfileHelperFunction(Guid playerId, Image circleImage, RawImage avatarImage)
        {
            // The player is looked up in data.Players by playerId to get the picture URL.
            var data = GameHolderBase<Game, Player, Statistics>.@_.GetCurrentGameData().Data;
            // image
            ProfilePicsRepo.Instance.GetProfilePic(data.Players[playerId].ImageUrl).Done(tuple =>
            {
                // Runs when the picture request completes, which can be after this method returns;
                // Item2 carries the texture.
                avatarImage.texture = tuple.Item2;
            });

            // circle image
            if ((PlayerInfoController.Instance.GetPlayerInfo(playerId) != null))
            {
                // The player's own info entry gives the ring colour when one exists.
                circleImage.color = PlayerInfoController.Instance.GetPlayerInfo(playerId).GetColor();
            }
            else
            {
                // Fallback by position in PlayerGuidsSorted, e.g. the third sorted player takes
                // the colour of playerInfos[2].
                circleImage.color = PlayerInfoController.Instance.playerInfos[data.PlayerGuidsSorted.IndexOf(playerId)].GetColor();
            }
        }

        public void Init()
        {
            // Hiding first also runs Hide's tutorial check and plays its sound.
            this.Hide();
            if (WideScreenScaleController.@_.IsWideScreen)
            {
                var data = GameHolderBase<Game, Player, Statistics>.@_.GetCurrentGameData();
                // With ScreenHeight 1080, the Investors rule gives a view 475 high at y -545
                // (lower half); without it, the view is 1015 high at y -5.
                if (data.Data.OptionalRules[(int)OptionalRules.Investors])
                {
                    // Only the height and y position change; the x values of size and position are
                    // kept.
                    wideScreenScrollView.sizeDelta = new Vector2(wideScreenScrollView.sizeDelta.x, WideScreenScaleController.@_.ScreenHeight * 0.5f - 65f);
                    wideScreenScrollView.anchoredPosition = new Vector2(wideScreenScrollView.anchoredPosition.x,  WideScreenScaleController.@_.ScreenHeight * -0.5f - 5f);
                }
                else
                {
                    wideScreenScrollView.sizeDelta = new Vector2(wideScreenScrollView.sizeDelta.x, WideScreenScaleController.@_.ScreenHeight - 65f);
                    wideScreenScrollView.anchoredPosition = new Vector2(wideScreenScrollView.anchoredPosition.x, -5f);
                }
            }
        }

        public void Show()
        {
            SoundManager.Instance.Play("InfoSlides");
            this.hidden = false;
            this.GetComponent<zfUGUITweener>().StartTransition("Enter", null);
        }

        public void Hide()
        {
            // Closing the panel in this one tutorial state moves the tutorial forward; in any
            // other state hiding leaves the tutorial alone.
            if (MainGameScreenManager.@_.InTutorial && MainGameScreenManager.@_.Tutorial == 2 && MainGameScreenManager.@_.TutorialStep == 23)
            {
                MainGameScreenManager.@_.AdvanceTutorial();
            }
            SoundManager.Instance.Play("InfoSlides");
            this.hidden = true;
            this.GetComponent<zfUGUITweener>().StartTransition("Exit", null);
        }

        public void ToggleView()
        {
            if (this.hidden)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }
    }
}
