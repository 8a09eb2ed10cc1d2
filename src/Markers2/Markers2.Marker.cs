namespace Markers2 {
    /// <summary>
    /// Start is zero, so default(Marker) is Start.
    /// </summary>
    internal enum Marker : int {
        Start = 0,
        End = 1,
    }
}
