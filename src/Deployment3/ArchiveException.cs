/*
 * Represents archive failures by forwarding every constructor unchanged to
 * DeploymentErrorException, so the key code, message, arguments and inner exception are all kept
 * by that base type. Callers that catch the base type also catch this one.
 */
using System;

namespace Deployment3
{
	using Deployment2;
	using Keys;

	/// <summary>
	/// The serialization constructor is needed so the exception can cross app-domain or remoting
	/// boundaries.
	/// </summary>
	[Serializable]
	public class ArchiveException : DeploymentErrorException
	{
		public ArchiveException()
		{
		}

		public ArchiveException(KeyCode code)
			: base(code)
		{
		}

		public ArchiveException(KeyCode code, string message)
			: base(code, message)
		{
		}

		protected ArchiveException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public ArchiveException(KeyCode code, string message, params object[] arguments)
			: base(code, message, arguments)
		{
		}

		public ArchiveException(KeyCode code, Exception innerException, string message, params object[] arguments)
			: base(code, innerException, message, arguments)
		{
		}
	}
}
