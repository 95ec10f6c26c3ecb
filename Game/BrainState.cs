/// <summary>
/// What a crew member's input drives: walking, the rudder or the map camera.
/// </summary>
public enum BrainState {
    Normal,
    Rudder,
    Navigator,
}
