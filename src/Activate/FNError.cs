/*
 * Pairs an error code with a message, and the single-argument constructor fills the code with
 * kCommonErrorCode, which is -1.
 */
using UnityEngine;

namespace Activate
{
	public class FNError
	{
		public const int kCommonErrorCode = -1;
		public readonly int errorCode;
		public readonly string errorContent;
		
		public FNError(int errorCode, string errorContent)
		{
			this.errorCode = errorCode;
			this.errorContent = errorContent;
		}
		
		public FNError(string errorContent)
		{
			this.errorCode = kCommonErrorCode;
			this.errorContent = errorContent;
		}

	}
}
