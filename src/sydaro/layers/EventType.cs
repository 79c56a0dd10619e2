using cynovik;

namespace sydaro.layers
{
    // the event ids under the names the HUD, race layer and power-ups read them
    public static class EventType
    {
        /// <summary>
        /// EventType_Insert and LETS_RACE are the same id, so a handler cannot tell them apart.
        /// </summary>
        public const int EventType_Insert = (int)Event.CoreEventType.LAYER_INSERT;
        public const int LETS_RACE = (int)Event.CoreEventType.LAYER_INSERT;
        /// <summary>
        /// The pause tap is the application-deactivate event, so the HUD opens its pause screen
        /// when the app is deactivated while the HUD is visible and the race has not ended.
        /// </summary>
        public const int EventType_HUD_PauseTapped = (int)Event.CoreEventType.APP_DEACTIVATE;
        /// <summary>
        /// The HUD reads the raw pointer ids to claim pointers from the driving input layer.
        /// </summary>
        public const int EventType_PointerPress = (int)Event.CoreEventType.POINTER_PRESS;
        public const int EventType_PointerRelease = (int)Event.CoreEventType.POINTER_RELEASE;

        public const int EventType_SwipeUpStarted = (int)GameEvent.GameEvent.SWIPE_UP_STARTED;
        public const int EventType_SwipeDownStarted = (int)GameEvent.GameEvent.SWIPE_DOWN_STARTED;

        public const int EventType_KeyDown_Accelerate = (int)GameEvent.GameEvent.DRIVINGINPUT_StartAccelerating;
        public const int EventType_KeyUp_Accelerate = (int)GameEvent.GameEvent.DRIVINGINPUT_StopAccelerating;
        public const int EventType_KeyDown_Brake = (int)GameEvent.GameEvent.DRIVINGINPUT_StartBraking;
        public const int EventType_KeyUp_Brake = (int)GameEvent.GameEvent.DRIVINGINPUT_StopBraking;
        public const int EventType_KeyDown_HandBrake = (int)GameEvent.GameEvent.DRIVINGINPUT_StartHandBraking;
        public const int EventType_KeyUp_HandBrake = (int)GameEvent.GameEvent.DRIVINGINPUT_StopHandBraking;

        public const int EventType_PowerUpActivated = (int)GameEvent.GameEvent.POWERUP_ACTIVATED;
        public const int EventType_NotifyUIJammerHit = (int)GameEvent.GameEvent.POWERUP_BECAME_TARGET;
        public const int EventType_StoppedBeingPowerUpTarget = (int)GameEvent.GameEvent.POWERUP_STOPPED_BEING_TARGET;
        public const int EventType_PowerUpEvaded = (int)GameEvent.GameEvent.POWERUP_EVADED;
        public const int EventType_PowerUpSuccess = (int)GameEvent.GameEvent.POWERUP_SUCCESS;
        public const int EventType_PowerUpFailure = (int)GameEvent.GameEvent.POWERUP_FAILURE;
        public const int EventType_JammedMiniMap = (int)GameEvent.GameEvent.POWERUP_DISABLE_MINIMAP;

        /// <summary>
        /// HUDLayer.ProcessIntensityEvent treats every id from Intensity_1_Distance to
        /// Intensity_1_Control as one range, so the GameEvent values behind these names must keep
        /// that order.
        /// </summary>
        public const int EventType_Intensity_1_Distance = (int)GameEvent.GameEvent.HUD_DISPLAY_1KM_MESSAGE;
        public const int EventType_Intensity_1_Minute = (int)GameEvent.GameEvent.HOT_PURSUIT_TIME_REMAINING_60S;
        public const int EventType_Intensity_30_Seconds = (int)GameEvent.GameEvent.HOT_PURSUIT_TIME_REMAINING_30S;
        public const int EventType_Intensity_50_Health = (int)GameEvent.GameEvent.PLAYER_HEALTH_LOW;
        public const int EventType_Intensity_25_Health = (int)GameEvent.GameEvent.PLAYER_HEALTH_CRITICAL;
        public const int EventType_Intensity_1_Target = (int)GameEvent.GameEvent.CRACKDOWN_ONE_ENEMY_LEFT;
        public const int EventType_Intensity_3_Controls = (int)GameEvent.GameEvent.TIMEATTACK_3_CHECKPOINTS;
        public const int EventType_Intensity_1_Control = (int)GameEvent.GameEvent.TIMEATTACK_1_CHECKPOINT;
        public const int DRIVER_OVERDRIVE_ROADBLOCK = (int)GameEvent.GameEvent.DRIVER_OVERDRIVE_ROADBLOCK;
        public const int EventType_Intensity_1_Lap = -1; // no race of this game counts laps
    }
}
