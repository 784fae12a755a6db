/// <summary>
/// Camera modes: NONE, TPS, FPS, and an FPS down-sight variant.
/// </summary>
public enum CameraModeType {
    NONE,
    TPS,
    FPS,
    FPS_DOWN_SIGHT
}
