namespace Common_Define.Device
{
    /// <summary>
    /// The screen corner an OSD is shown in.
    /// </summary>
    public enum PostionType
    {
        LEFTTOP,
        RIGHTTOP,
        LEFTBOTTOM,
        RIGHTBOTTOM
    }
}
