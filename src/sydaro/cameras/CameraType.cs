namespace sydaro.cameras
{
    // In the order of the "Camera Mode" option (0..2) that the HUD camera icon cycles through
    public enum CameraType
    {
        /// <summary>
        /// Values are 0, 1 and 2 by declaration order, so reordering changes which mode each stored
        /// option value selects.
        /// </summary>
        CameraBumper,
        CameraBonnet,
        CameraChase
    }
}
