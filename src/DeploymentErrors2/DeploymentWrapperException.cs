/*
 * A deployment exception that wraps an inner exception and builds its message from a format string
 * and arguments, with a protected constructor for serialization.
 */
namespace DeploymentErrors2
{
	using System;

	[Serializable]
	internal class DeploymentWrapperException : Microsoft.Web.Deployment.DeploymentException
	{
		internal DeploymentWrapperException(Exception innerEx, string format, params object[] parameters)
			: base(an.StringFormatter.Format(format, parameters), innerEx)
		{
		}

		protected DeploymentWrapperException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	}
}
