/*
 * Pairs a local file name with its expected checksum, as read by ResourceVerifierTaskParser.
 */
using Core;

namespace Server.Auxiliary
{
	public class ResourceVerifierTask
	{
		public string fileName;
		public string fileChecksum;

		public ResourceVerifierTask(string fileName, string fileChecksum)
		{
			this.fileName = fileName;
			this.fileChecksum = fileChecksum;
		}
	}
}
