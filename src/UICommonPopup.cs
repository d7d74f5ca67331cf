/*
 * Message box with OK, YES/NO, timed YES/NO or no-button variants that reports the answer through
 * one Action<bool>. AwakeLogic wires the buttons once; Open stores the message, type and callback,
 * resizes the background, shows the buttons for the type and opens. For YESNO_TIMER, UpdateLogic
 * counts down whole seconds, refreshes the text and answers false at zero. When a callback is
 * given, no path here calls Close; closing is left to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICommonPopup : UIPopupDlg
{
        public RectTransform backgroundPanel;

        public Button btnOK;

        public Button btnYES;

        public Button btnNO;

        public Text textMessageBox;

        private Action<bool> callback;

        private float timer;

        private int secondsLeft;

        private string currentMessage;

        private CommonPopupType currentType;

        public override void AwakeLogic()
        {
                base.AwakeLogic();
                // A button left unassigned is simply not hooked.
                if (null != btnOK)
                {
                        btnOK.onClick.AddListener(OnClickOK);
                }
                if (null != btnYES)
                {
                        btnYES.onClick.AddListener(OnClickYES);
                }
                if (null != btnNO)
                {
                        btnNO.onClick.AddListener(OnClickNO);
                }
        }

        public void Open(CommonPopupType pType, string msg, float height = 100f, Action<bool> onResult = null, float timerClose = 5f)
        {
                // Truncated toward zero: 5.9 gives 5 seconds, and a value below 1 gives 0, which
                // never counts down.
                secondsLeft = (int)timerClose;
                // Reset on each Open, so reopening restarts the countdown.
                timer = 0f;
                currentMessage = msg;
                currentType = pType;
                callback = onResult;
                textMessageBox.text = msg;
                Vector2 sizeDelta = backgroundPanel.sizeDelta;
                sizeDelta.y = height;
                backgroundPanel.sizeDelta = sizeDelta;
                switch (pType)
                {
                        case CommonPopupType.SIMPLE:
                                btnOK.gameObject.SetActive(true);
                                btnYES.gameObject.SetActive(false);
                                btnNO.gameObject.SetActive(false);
                                break;
                        case CommonPopupType.YESNO:
                                btnOK.gameObject.SetActive(false);
                                btnYES.gameObject.SetActive(true);
                                btnNO.gameObject.SetActive(true);
                                break;
                        case CommonPopupType.YESNO_TIMER:
                                btnOK.gameObject.SetActive(false);
                                btnYES.gameObject.SetActive(true);
                                btnNO.gameObject.SetActive(true);
                                // Appends the remaining seconds on a new line below the message.
                                textMessageBox.text = currentMessage + "\n" + secondsLeft;
                                break;
                        case CommonPopupType.WAITING:
                                btnOK.gameObject.SetActive(false);
                                btnYES.gameObject.SetActive(false);
                                btnNO.gameObject.SetActive(false);
                                break;
                }
                Open();
        }

        public override void UpdateLogic()
        {
                if (currentType == CommonPopupType.YESNO_TIMER)
                {
                        // Adds frame time and ticks when a full second has built up, keeping the
                        // leftover fraction so ticks don't drift; a 2.5 s frame ticks once, and
                        // the 1.5 left over ticks again on the next frame.
                        timer += Time.deltaTime;
                        if (timer >= 1f)
                        {
                                timer -= 1f;
                                if (secondsLeft > 0)
                                {
                                        secondsLeft--;
                                        if (secondsLeft == 0)
                                        {
                                                // At zero the answer is false, like pressing NO;
                                                // without a callback the popup closes itself. The
                                                // text is not updated to show 0.
                                                if (callback != null)
                                                {
                                                        callback(false);
                                                }
                                                else
                                                {
                                                        Close();
                                                }
                                        }
                                        else
                                        {
                                                textMessageBox.text = currentMessage + "\n" + secondsLeft;
                                        }
                                }
                        }
                }
                // The base update runs every frame for every type, after the countdown.
                base.UpdateLogic();
        }

        public override void Open()
        {
                base.Open();
        }

        public override bool Close()
        {
                return base.Close();
        }

        public override void Open_End()
        {
                base.Open_End();
        }

        public override void StartLogic()
        {
                base.StartLogic();
        }

        /// <summary>
        /// Without a callback OK just closes; with one, only the callback runs.
        /// </summary>
        private void OnClickOK()
        {
                if (callback != null)
                {
                        callback(true);
                }
                else
                {
                        Close();
                }
        }

        /// <summary>
        /// YES and NO do nothing without a callback, so a YES/NO popup opened without one stays
        /// open.
        /// </summary>
        private void OnClickYES()
        {
                if (callback != null)
                {
                        callback(true);
                }
        }

        private void OnClickNO()
        {
                if (callback != null)
                {
                        callback(false);
                }
        }
}
