/*
 * Keeps one multicast delegate per EventType in a static dictionary, so any code can subscribe to,
 * unsubscribe from or raise an event by its type alone, without holding a reference to the other
 * side.
 */
using System;
using System.Collections.Generic;

namespace CustomEvents
{
    public static class EventManager
    {
        private static Dictionary<EventType, Action> events = new Dictionary<EventType, Action>();

        public static void registerEventListener(EventType eventType, Action action)
        {
            if (!events.ContainsKey(eventType))
                events.Add(eventType, action);
            else
                events[eventType] += action;
        }

        public static void unregisterEventListener(EventType eventType, Action action)
        {
            if (events.ContainsKey(eventType))
                events[eventType] -= action;
        }

        public static void triggerEvent(EventType eventType)
        {
            if (events.ContainsKey(eventType))
                events[eventType]?.Invoke();

        }
    }
}
