/*
 * Lists the event kinds passed to CustomEvents.EventManager.triggerEvent, such as StartLevel.
 */
using UnityEngine;

namespace CustomEvents {
    public enum EventType {
        OnTrainCrashEvent,
        OnEnterWrongStationEvent,
        OnCompleteLevelEvent,
        PauseGame,
        ContinueGame,
        StartLevel
    }
}
