/*
 * Selects tasks by a predicate into a new list, keeping their original order and leaving the input
 * list unchanged.
 */
using System;
using System.Collections.Generic;

namespace Server.Auxiliary
{
	public static class BulkDownloaderTaskFilter
	{
		public static List<BulkDownloaderTask> filterStartWith(List<BulkDownloaderTask> tasks, string pathStartsWith)
		{
			// The prefix match on fileName uses StartsWith, which compares by the current culture.
			return filter(tasks, task => task.fileName.StartsWith(pathStartsWith));
		}

		public static List<BulkDownloaderTask> filter(List<BulkDownloaderTask> tasks, Func<BulkDownloaderTask, bool> predicate)
		{
			var filteredTasks = new List<BulkDownloaderTask>();
			for (var i = 0; i < tasks.Count; i++)
			{
				var task = tasks[i];
				if (!predicate(task))
				{
					continue;
				}
				filteredTasks.Add(task);
			}
			return filteredTasks;
		}
	}
}
