/*
 * Holds a path expression and, optionally, a deployment context and a settings element. WriteTo
 * adds an archive session for the context to the given options, then detaches the element from its
 * parent; with no context it does nothing. Dispose disposes the context if one was given.
 */
namespace RuleContexts
{
  using System;
  using System.Xml;
  using abn;
  using Archiving;
  using Deployment.Settings2;
  using kd;

  internal class RuleContext : IDisposable
  {
    private DeploymentContext _recorder;
    private SettingsElement _navigator;
    private string _expression;

    public RuleContext(string expression)
    {
      _expression = expression;
    }

    public RuleContext(DeploymentContext recorder, SettingsElement navigator, string expression)
    {
      _recorder = recorder;
      _navigator = navigator;
      _expression = expression;
    }

    public void Dispose()
    {
      if (_recorder != null)
      {
        _recorder.Dispose();
      }
    }

    internal static ArchiveSession CreateWriter(DeploymentContext recorder, XmlDocument xmlDocument, bool includeSystem)
    {
      return new ArchiveSession(recorder, xmlDocument, includeSystem);
    }

    public void WriteTo(ArchiveOptions options)
    {
      if (this._recorder != null)
      {
        if (!_recorder.IsRecorded)
        {
          options.Add(CreateWriter(this._recorder, this._navigator.OwnerDocument, false));
          // The flag lives on the shared context, so any RuleContext holding the same context
          // skips the add on later calls but still removes its own element.
          this._recorder.IsRecorded = true;
        }
        this._navigator.RemoveFromParent();
      }
    }

    public string Path
    {
      get
      {
        return _expression;
      }
    }

    public DeploymentContext Source
    {
      get
      {
        return this._recorder;
      }
    }
  }
}
