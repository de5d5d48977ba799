/*
 * Holds one entry of a bulk download list: the file's name on the server, base directory,
 * revision, size and URL, filled in by the parser or by one of the constructors.
 */
namespace Server.Auxiliary
{
	public class BulkDownloaderTask
	{
		public string fileName;
		public string serverBaseDirectory;
		public int fileRevision;
		public int fileSize;
		public string url;

		public BulkDownloaderTask()
		{
		}

		public BulkDownloaderTask(string url, string fileName)
		{
			this.url = url;
			this.fileName = fileName;
		}

		public BulkDownloaderTask(BulkDownloaderTask task)
		{
			this.fileName = task.fileName;
			this.serverBaseDirectory = task.serverBaseDirectory;
			this.fileRevision = task.fileRevision;
			this.fileSize = task.fileSize;
		}
	}
}
