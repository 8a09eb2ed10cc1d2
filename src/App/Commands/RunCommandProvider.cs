using System;
using System.Diagnostics;
using System.IO;
using aab;
using Access;
using an;
using Commands;
using d;
using Deployment.Resources;
using Deployment.Session;
using FileStreams;
using fy;
using ml;
using nb;
using Operations;
using Providers4;
using Streams;
using Tracing3;

namespace App.Commands
{
    internal class RunCommandProvider : acp.ProviderBase
    {
        internal const string RunCommandName = "runCommand";
        internal const string PathAttributeName = "path";
        internal const string ExtensionAttributeName = "extension";

        public RunCommandProvider(ProviderInfo info, DeploymentContext context) : base(info, context)
        {
        }

        public override string ProviderName
        {
            get { return RunCommandName; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData(PathAttributeName, CommandPath);
        }

        public override AccessFlags EntryFlags
        {
            get
            {
                AccessFlags flags = base.EntryFlags;
                // Only the source side with a file present locally offers the script content as a
                // stream.
                if (IsSource && IsLocalFile)
                {
                    flags |= AccessFlags.HasStream;
                }
                return flags;
            }
        }

        public override void GetAttributes(AttributeWriter writer)
        {
            writer.Add(new AttributeData("isSource", IsSource.ToString()));
            if (IsLocalFile)
            {
                writer.Add(new AttributeData(ExtensionAttributeName, System.IO.Path.GetExtension(CommandPath)));
                return;
            }
            if (IsSource && !string.IsNullOrEmpty(CommandPath))
            {
                Context.Trace(new App.Tracing.Messages.TraceMessage(TraceLevel.Verbose, StringResources.RunCommandAsString));
            }
        }

        public override Stream GetStream()
        {
            return FileStreamFactory.OpenFileStream(CommandPath, FileMode.Open, FileAccess.Read);
        }

        public override void Add(SyncItem item, bool whatIf)
        {
            RunCommand(item, whatIf);
        }

        public override void Update(SyncItem item, bool whatIf)
        {
            RunCommand(item, whatIf);
        }

        private void RunCommand(SyncItem item, bool whatIf)
        {
            // A what-if pass must not run anything, so it returns before any file is copied.
            if (whatIf)
            {
                return;
            }
            string commandPath;
            // A streamed item carries the script itself, so it is copied to a local temporary file
            // before it can run; otherwise the named path is run on this machine.
            if ((item.Flags & AccessFlags.HasStream) == AccessFlags.HasStream)
            {
                ConfigAttribute extensionAttribute;
                string extension;
                if (item.Attributes.TryGetValue(ExtensionAttributeName, out extensionAttribute))
                {
                    extension = extensionAttribute.GetValue<string>();
                }
                else
                {
                    // Default extension when the source did not report one, so the temporary file
                    // is still run as a batch script.
                    extension = ".cmd";
                }
                ur.TempFile tempFile = ur.TempFile.Create(extension, Context);
                // Both streams are closed before the runner starts so the temporary file is fully
                // written and not held open.
                using (Stream target = tempFile.GetWriteStream())
                using (Stream source = item.GetStream())
                {
                    StreamHelper.CopyStream(source, target);
                }
                commandPath = tempFile.FilePath;
            }
            else
            {
                commandPath = Environment.ExpandEnvironmentVariables(CommandPath);
            }
            string fileName;
            string arguments;
            // With dontUseCommandExe set, the path is passed as the whole command line with no
            // shell; otherwise it runs under COMSPEC as /c "path" so scripts and built-in commands
            // work.
            if (DontUseCommandExe)
            {
                fileName = null;
                arguments = commandPath;
            }
            else
            {
                fileName = Environment.GetEnvironmentVariable("COMSPEC", EnvironmentVariableTarget.Process);
                // The quotes keep a path with spaces as one argument to the shell.
                arguments = StringFormatter.FormatInvariant("/c \"{0}\"", new object[] { commandPath });
            }
            CommandLineRunner runner = new CommandLineRunner(SuccessReturnCodes, fileName, fileName, arguments, null, WaitAttempts, WaitInterval, new Microsoft.Web.Deployment.CommandLineProcessExecutor.RaiseEventCallback(OnRaiseEvent));
            OperationFlags flags = OperationFlags.WaitForExit;
            if (DontUseJobObject)
            {
                flags |= OperationFlags.NoJobObject;
            }
            runner.Run(flags);
        }

        private void OnRaiseEvent(TraceEvent traceEvent)
        {
            Context.Trace(traceEvent);
        }

        public override void Delete(bool whatIf)
        {
            base.Delete(whatIf);
        }

        /// <summary>
        /// The source side is the one not reading from a package.
        /// </summary>
        private bool IsSource
        {
            get { return !Context.HasPackage; }
        }

        private bool IsLocalFile
        {
            get
            {
                if (!string.IsNullOrEmpty(CommandPath))
                {
                    return FileOperations.FileExists(CommandPath);
                }
                return false;
            }
        }

        private string CommandPath
        {
            get { return Info.Name; }
        }

        private int[] SuccessReturnCodes
        {
            get { return App.ReturnCodes.SuccessReturnCodesSetting.GetSuccessReturnCodes(Info); }
        }

        private bool DontUseCommandExe
        {
            get { return Info.Target.GetSettingValue<bool>("dontUseCommandExe", false); }
        }

        /// <summary>
        /// waitAttempts defaults to the context timeout and waitInterval to its retry count, as
        /// written below.
        /// </summary>
        private int WaitAttempts
        {
            get { return Info.Target.GetSettingValue<int>("waitAttempts", Context.TimeoutSeconds); }
        }

        private int WaitInterval
        {
            get { return Info.Target.GetSettingValue<int>("waitInterval", Context.RetryCount); }
        }

        private bool DontUseJobObject
        {
            get { return Info.Target.GetSettingValue<bool>("dontUseJobObject", false); }
        }
    }
}
