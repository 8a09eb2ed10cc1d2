namespace Visibility {
    /// <summary>
    /// Zero is Hidden, so an unset value is Hidden.
    /// </summary>
    public enum Visibility2 : int {
        Hidden = 0,
        Visible = 1,
        Partial = 2,
    }
}
