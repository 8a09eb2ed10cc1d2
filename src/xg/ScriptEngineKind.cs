namespace xg
{
    /// <summary>
    /// How the web server runs a handler's script processor: as an ISAPI extension, as a CGI
    /// program, or not said (a metabase script map, a restriction list entry).
    /// </summary>
    internal enum ScriptEngineKind
    {
        Unspecified,
        Isapi,
        Cgi
    }
}
