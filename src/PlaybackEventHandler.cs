/// <summary>
/// Anything that log playback hands recorded events to.
/// </summary>
public interface PlaybackEventHandler {
    /// <summary>
    /// Returns true when the event was handled, so it goes to no other handler.
    /// </summary>
    bool HandlePlaybackEvent(LogEventBase logEvent);

    void PreparePlayback();
}
