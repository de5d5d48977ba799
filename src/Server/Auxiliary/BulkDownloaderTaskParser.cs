/*
 * Converts bulk download lists between text and tasks. serialize writes two empty lines, then one
 * "name revision size" line per task, and deserialize reads such lines back. Parsing starts after
 * the first newline, so the first line of the text is never read as a task.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Server.Auxiliary
{
	public class BulkDownloaderTaskParser
	{
		public BulkDownloaderTaskParser()
		{
		}

		public static List<BulkDownloaderTask> deserialize(string text)
		{
			var resultingList = new List<BulkDownloaderTask>();
			// parsing
			var startIdx = text.IndexOf('\n');
			while (startIdx != -1)
			{
				// filename
				var firstSpace = text.IndexOf(' ', startIdx);
				if (firstSpace == -1)
				{
					break;
				}
				var fileName = text.Substring(startIdx + 1, firstSpace - startIdx - 1);
				// startIdx moves to the next newline before the '/' check, so a skipped line still
				// advances the scan, and -1 ends the loop once this line is done.
				startIdx = text.IndexOf('\n', ++startIdx); 
				if (fileName[0] != '/')
				{
					continue;
				}

				// revision
				var secondSpace = text.IndexOf(' ', firstSpace + 1);
				// The substring keeps the trailing space, which int.Parse accepts as trailing
				// whitespace; e.g. "/a.bin 3 120" gives revision 3 and size 120.
				var fileRevision = int.Parse(text.Substring(firstSpace + 1, secondSpace - firstSpace));

				// size
				var nextEnter = startIdx == -1 ? text.Length : startIdx;
				// The size runs up to the next newline, or to the end of the text on the last
				// line.
				var fileSize = int.Parse(text.Substring(secondSpace + 1, nextEnter - secondSpace - 1));

				var newTask = new BulkDownloaderTask {fileName = fileName, fileRevision = fileRevision, fileSize = fileSize};
				resultingList.Add(newTask);
			}

			return resultingList;
		}

		static string serializeTask(BulkDownloaderTask task)
		{
			return string.Format("{0} {1} {2}", task.fileName, task.fileRevision, task.fileSize);
		}

		public static string serialize(List<BulkDownloaderTask> filesList)
		{
			var sb = new StringBuilder();
			sb.AppendLine();
			sb.AppendLine();

			for (var i = 0; i < filesList.Count; i++)
			{
				var fileInfoWrapper = filesList[i];
				sb.AppendLine(serializeTask(fileInfoWrapper));
			}
			return sb.ToString();
		}
	}
}
