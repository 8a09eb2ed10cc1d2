/*
 * A deployment setting named "PipelineMode" whose value type is qv.PipelineMode, with
 * "appPoolPipeline" as its second base argument. Its display name and description come from
 * resource strings about the managed pipeline mode.
 */
namespace PipelineModes
{
  using System;
  using ach;
  using Deployment.Resources;

  internal class PipelineModeSetting : DeploymentSetting
  {
    internal const string PipelineModeName = "PipelineMode";

    public PipelineModeSetting()
      : base(PipelineModeName, "appPoolPipeline")
    {
    }

    public override Type ValueType
    {
      get { return typeof(qv.PipelineMode); }
    }

    public override string DisplayName
    {
      get { return StringResources.DescriptionApplicationProviderSettingManagedPipelineMode; }
    }

    public override string Description
    {
      get { return StringResources.FriendlyNameApplicationProviderSettingManagedPipelineMode; }
    }
  }
}
