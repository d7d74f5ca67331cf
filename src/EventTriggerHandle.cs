/*
 * Registers plain Action callbacks on this GameObject's EventTrigger per event type, or clears
 * them all; Awake fetches the EventTrigger and adds one if none exists.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class EventTriggerHandle : MonoBehaviour
{
        private UnityAction<BaseEventData> evtListner;

        private EventTrigger evtTrigger;

        private void Awake()
        {
                evtTrigger = base.transform.gameObject.GetComponent<EventTrigger>();
                if (evtTrigger == null)
                {
                        evtTrigger = base.transform.gameObject.AddComponent<EventTrigger>();
                }
        }

        /// <summary>
        /// Wraps the Action in a new TriggerEvent and appends a fresh entry, so two calls with the
        /// same type add two entries and both handlers run; Awake must have run first.
        /// </summary>
        public void AddListner(Action<BaseEventData> newListner, EventTriggerType evtTriggerType)
        {
                EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
                triggerEvent.AddListener(delegate(BaseEventData evtData)
                {
                        newListner(evtData);
                });
                EventTrigger.Entry entry = new EventTrigger.Entry
                {
                        eventID = evtTriggerType,
                        callback = triggerEvent
                };
                evtTrigger.triggers.Add(entry);
        }

        public void RemoveListner(EventTriggerType evtTriggerType)
        {
        }

        public void RemoveAllListner()
        {
                // Clears every entry on the trigger, including ones not added through AddListner.
                evtTrigger.triggers.Clear();
        }
}
