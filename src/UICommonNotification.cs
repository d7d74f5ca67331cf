/*
 * Shows a pooled, timed notification stacked above older ones of the same size class. Open sets
 * the content and start height, pushes visible notifications up via PullOlders, starts UpdateLogic
 * and enqueues itself. UpdateLogic waits for the open animation, holds for showPeriod, plays the
 * close animation and calls Close, which removes this entry from its queue and despawns it.
 * LateUpdate eases each notification toward its stacking offset plus hold offset. Both static
 * queues are shared by all instances and emptied by ResetAllNotify.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICommonNotification : UIPopupDlg
{
        /// <summary>
        /// Open notifications, oldest first. Closing removes the entry that closes.
        /// </summary>
        public static Queue<UICommonNotification> AllNotify = new Queue<UICommonNotification>();

        /// <summary>
        /// Same as AllNotify for notifications opened with isSmall, which return to the small pool.
        /// </summary>
        public static Queue<UICommonNotification> AllNotifySmall = new Queue<UICommonNotification>();

        public RectTransform RTTrans;

        public RectTransform RegionTrans;

        public LocalizeImage LocImage;

        public LocalizeTMPText LocText;

        private Image imageComponent;

        private TextMeshProUGUI textComponent;

        private NotificationType currentType;

        /// <summary>
        /// Stacking offset set by PullOlders; LateUpdate adds it to targetHoldOffsetY to get the
        /// goal height.
        /// </summary>
        private float targetOffsetY;

        private float targetHoldOffsetY;

        private bool isSmall;

        public float TargetOffsetY
        {
                set
                {
                        targetOffsetY = value;
                }
        }

        public static void ResetAllNotify()
        {
                // Despawns every queued notification at once and then empties both queues, without
                // going through Close.
                using (Queue<UICommonNotification>.Enumerator enumerator = AllNotify.GetEnumerator())
                {
                        while (enumerator.MoveNext())
                        {
                                UICommonNotification notification = enumerator.Current;
                                TankClient3.instance.CommonNotificationPool.FastDespawn(notification.gameObject, 0f);
                        }
                }
                AllNotify.Clear();
                using (Queue<UICommonNotification>.Enumerator enumerator2 = AllNotifySmall.GetEnumerator())
                {
                        while (enumerator2.MoveNext())
                        {
                                UICommonNotification notification = enumerator2.Current;
                                TankClient3.instance.CommonNotificationSmallPool.FastDespawn(notification.gameObject, 0f);
                        }
                }
                AllNotifySmall.Clear();
        }

        public override void AwakeLogic()
        {
                base.AwakeLogic();
                imageComponent = LocImage.GetComponent<Image>();
                textComponent = LocText.GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// Lifts each queued notification by the region height times its place counted from the
        /// newest: with three queued and a height of 50, the oldest gets 150, the next 100 and the
        /// newest 50. Offset 0 stays free for the one being opened, which is not queued yet.
        /// </summary>
        private void PullOlders(bool isSmall)
        {
                if (isSmall)
                {
                        if (0 >= AllNotifySmall.Count)
                        {
                                return;
                        }
                        int place = AllNotifySmall.Count;
                        using (Queue<UICommonNotification>.Enumerator enumerator = AllNotifySmall.GetEnumerator())
                        {
                                while (enumerator.MoveNext())
                                {
                                        UICommonNotification notification = enumerator.Current;
                                        notification.TargetOffsetY = RegionTrans.sizeDelta.y * place;
                                        place--;
                                }
                                // Returns here so small notifications never shift the normal
                                // queue.
                                return;
                        }
                }
                if (0 < AllNotify.Count)
                {
                        int place = AllNotify.Count;
                        using (Queue<UICommonNotification>.Enumerator enumerator2 = AllNotify.GetEnumerator())
                        {
                                while (enumerator2.MoveNext())
                                {
                                        UICommonNotification notification = enumerator2.Current;
                                        notification.TargetOffsetY = RegionTrans.sizeDelta.y * place;
                                        place--;
                                }
                        }
                }
        }

        public void Open(string locKey, Color contentsColor, float showPeriod = 3f, NotificationType pType = NotificationType.LOCTEXT, float scale = 1f, float holdOffsetY = 0f, bool isSmall = false)
        {
                this.isSmall = isSmall;
                // Runs before Enqueue, so the new entry keeps offset 0 at the bottom.
                PullOlders(isSmall);
                Vector2 anchoredPosition = Vector2.zero;
                // Starts at holdOffsetY with stacking offset 0, so a reused pooled instance does
                // not slide in from its previous position.
                anchoredPosition.y = (targetHoldOffsetY = holdOffsetY);
                RTTrans.anchoredPosition = anchoredPosition;
                targetOffsetY = 0f;
                RTTrans.localScale = Vector3.one * scale;
                currentType = pType;
                imageComponent.color = contentsColor;
                textComponent.color = contentsColor;
                switch (pType)
                {
                        // LOCTEXT and LOCIMAGE treat locKey as a localization key; KEYISTEXT shows
                        // it as literal text.
                        case NotificationType.LOCTEXT:
                                LocImage.gameObject.SetActive(false);
                                LocText.gameObject.SetActive(true);
                                LocText.ForceKeyChange(locKey);
                                break;
                        case NotificationType.LOCIMAGE:
                                LocText.gameObject.SetActive(false);
                                LocImage.gameObject.SetActive(true);
                                LocImage.ForceKeyChange(locKey);
                                break;
                        case NotificationType.KEYISTEXT:
                                LocImage.gameObject.SetActive(false);
                                LocText.gameObject.SetActive(true);
                                LocText.ThisText.text = locKey;
                                break;
                }
                base.Open();
                // The coroutine drives the rest of the lifetime and ends by calling Close.
                StartCoroutine(UpdateLogic(showPeriod));
                if (isSmall)
                {
                        AllNotifySmall.Enqueue(this);
                }
                else
                {
                        AllNotify.Enqueue(this);
                }
        }

        private void LateUpdate()
        {
                Vector2 anchoredPosition = RTTrans.anchoredPosition;
                // Factor 1.9 × smoothDeltaTime moves about 3% of the remaining distance per frame
                // at 60 fps, roughly 85% of the way after one second.
                anchoredPosition.y = Mathf.Lerp(anchoredPosition.y, targetOffsetY + targetHoldOffsetY, 1.9f * Time.smoothDeltaTime);
                RTTrans.anchoredPosition = anchoredPosition;
        }

        private IEnumerator UpdateLogic(float showPeriod = 3f)
        {
                // Waits until the animator is in OpenPopup, not in a transition, with
                // normalizedTime at least 1, meaning the state has played through once; the close
                // wait below applies the same test to CloseNotify. Leaving play mode also ends the
                // wait.
                while (Application.isPlaying && (m_animator.GetAnimatorTransitionInfo(0).IsName("OpenPopup") || !m_animator.GetCurrentAnimatorStateInfo(0).IsName("OpenPopup") || !(m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)))
                {
                        yield return null;
                }
                yield return new WaitForSeconds(showPeriod);
                m_animator.SetTrigger("CloseNotify");
                while (Application.isPlaying && (m_animator.GetAnimatorTransitionInfo(0).IsName("CloseNotify") || !m_animator.GetCurrentAnimatorStateInfo(0).IsName("CloseNotify") || !(m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)))
                {
                        yield return null;
                }
                Close();
        }

        public override void Open()
        {
                base.Open();
        }

        private void DequeueNoti()
        {
                if (isSmall)
                {
                        // Rebuilds the queue without this instance, keeping the order of the
                        // others, because a Queue cannot remove from the middle; the object then
                        // goes back to the pool that matches isSmall.
                        AllNotifySmall = new Queue<UICommonNotification>(AllNotifySmall.Where(n => n != this));
                        TankClient3.instance.CommonNotificationSmallPool.FastDespawn(base.gameObject, 0f);
                }
                else
                {
                        AllNotify = new Queue<UICommonNotification>(AllNotify.Where(n => n != this));
                        TankClient3.instance.CommonNotificationPool.FastDespawn(base.gameObject, 0f);
                }
        }

        public override bool Close()
        {
                DequeueNoti();
                // Sets the state directly without calling base.Close, and always reports success.
                m_state = eSTATE.close;
                return true;
        }

        public override void Open_End()
        {
                base.Open_End();
        }

        public override void StartLogic()
        {
                base.StartLogic();
        }
}
