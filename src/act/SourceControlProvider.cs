/*
 * A directory-based provider named "sourceControl" that runs an external source control handler
 * whenever an item is added or updated. RunSourceControlAgent expands environment variables in the
 * configured handler path and throws a deployment exception if that file does not exist. It then
 * picks either the what-if command or the "command" setting, traces the command line, and runs the
 * handler through a CommandLineRunner. Trace events raised by the runner are forwarded to the
 * context.
 */
namespace act
{
  using System;
  using System.Diagnostics;
  using a;
  using aab;
  using an;
  using Commands;
  using d;
  using Deployment.Directory;
  using Deployment.Resources;
  using Deployment.Session;
  using fy;
  using App.Tracing.Messages;
  using Keys;
  using nb;
  using Operations;
  using pe;
  using Providers4;
  using SettingsCollections;
  using Tracing3;
  using zg;

  internal class SourceControlProvider : DirectoryProvider
  {
    internal const string SourceControlName = "sourceControl";

    public SourceControlProvider(ProviderInfo syncContext, DeploymentContext options)
      : base(syncContext, options)
    {
    }

    public override string ProviderName
    {
      get { return SourceControlProvider.SourceControlName; }
    }

    protected override KeyCode ErrorCategory
    {
      get { return KeyCode.SourceControl; }
    }

    public override AttributeData CreateKeyAttributeData()
    {
      // The key attribute is a required "path" attribute whose value is the provider info's name.
      return new AttributeData("path", this.Info.Name, AttributeKind.Required);
    }

    public override void GetAttributes(AttributeWriter deploymentObject)
    {
      // "isDest" records whether the context has a package, and only then is the node existence
      // check run; the flag it outputs is not used afterwards.
      deploymentObject.Add(new AttributeData("isDest", this.Context.HasPackage));
      if (this.Context.HasPackage)
      {
        bool outIsDestAppHost;
        this.CheckNodeExists(out outIsDestAppHost);
      }
    }

    public override void Add(SyncItem path, bool isWhatIf)
    {
      this.RunSourceControlAgent(isWhatIf);
    }

    public override void Update(SyncItem path, bool isWhatIf)
    {
      this.RunSourceControlAgent(isWhatIf);
    }
    
    private void RunSourceControlAgent(bool isWhatIf)
    {
      string environmentableRandomFolderPath;

      SettingsCollection providerSettings = this.Info.Target;
      environmentableRandomFolderPath = System.Environment.ExpandEnvironmentVariables(ConnectionLimits.SourceControlTempPath);
      // The expanded handler path (the program to run) must be an existing file. Otherwise the
      // command is not configured, and the error names the registry values to set.
      if (!FileOperations.FileExists(environmentableRandomFolderPath))
      {
        string errorText = StringResources.SourceControlNotConfiguredClientMessage;
        string errorDetails = StringFormatter.Format(StringResources.SourceControlNotConfiguredServerMessage, new object[] { @"Software\Microsoft\IIS Extensions\DorvoDex\3", "SourceControlHandler", "SourceControlDefaultCommand", "SourceControlWhatIfCommand" });
        throw new DeployException(KeyCode.InternalError, errorText, errorDetails);
      }

      // command = source control command to run
      string command;
      if (isWhatIf)
      {
        command = ConnectionLimits.WhatIfCommand;
      }
      else
      {
        // A what-if run ignores the "command" setting; otherwise the setting is read with the
        // configured default command as its fallback.
        command = providerSettings.GetSettingValue<string>("command", ConnectionLimits.DefaultCommand);
      }

      string newTempPath = this.ResolvePath();
      // The traced message shows the command with ExpandedPath, while the runner receives the path
      // from ResolvePath.
      string fullCommandLine = StringFormatter.Format(StringResources.ExecutingSourceControlCommand, new object[] { command, this.ExpandedPath });

      this.Context.Trace(new TraceMessage(TraceLevel.Info, fullCommandLine));
      
      var commandRunner = new CommandLineRunner(PossibleExitCodes, environmentableRandomFolderPath, this.ProviderName, command, newTempPath, WaitAttempts, WaitIntervalInMilliseconds, new Microsoft.Web.Deployment.CommandLineProcessExecutor.RaiseEventCallback(this.HandleTraceEvent));
      // Retry on a non-zero exit code is always requested. WaitForExit is added only when the
      // synchronous flag is set, so otherwise Run is not asked to wait for the process.
      var options = OperationFlags.RetryOnNonZeroExitCode;
      if (IsSync)
      {
        options |= OperationFlags.WaitForExit;
      }
      commandRunner.Run(options);
    }

    private void HandleTraceEvent(TraceEvent traceEvent)
    {
      this.Context.Trace(traceEvent);
    }

    #region Private Properties

    private int WaitAttempts
    {
      get
      {
        // Read from the provider's target settings on each access, with a context value as the
        // default.
        return this.Info.Target.GetSettingValue<int>("waitAttempts", this.Context.TimeoutSeconds);
      }
    }

    private int WaitIntervalInMilliseconds
    {
      get
      {
        return this.Info.Target.GetSettingValue<int>("waitInterval", this.Context.RetryCount);
      }
    }

    private bool IsSync
    {
      get
      {
        return ConnectionLimits.IsSynchronous;
      }
    }

    private int[] PossibleExitCodes
    {
      get
      {
        // Only exit code 0 is listed, and a new array is built on each access.
        return new int[] { 0 };
      }
    }


    #endregion Private Properties
  }
}
