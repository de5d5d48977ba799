/*
 * Parses a checksum list into verifier tasks, mapping each server path to a local path through the
 * configured resource base folders.
 */
using System;
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace Server.Auxiliary
{
	public class ResourceVerifierTaskParser
	{
		public ResourceVerifierTaskParser()
		{			
		}

		public static List<ResourceVerifierTask> deserialize(ISettings settings, string text)
		{
			var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None );
			var resourceFolders = settings.serverConfigurations.resourcesBaseFolders;
			var resultingTasks = new List<ResourceVerifierTask>();
			for (var i = 0; i < lines.Length; i++)
			{
				var line = lines[i];
				// Each line splits at spaces into at most three parts (path, checksum and an
				// ignored rest); lines with fewer than two parts, including empty ones, are
				// skipped.
				var words = line.Split(new[] {' '}, 3);
				if (words.Length < 2)
				{
					continue;
				}
				var fileName = TaskUtils.transformToLocalPath(words[0], resourceFolders);
				var newTask = new ResourceVerifierTask(fileName, words[1]);
				resultingTasks.Add(newTask);
			}
			return resultingTasks;
		}
	}

	public static class TaskUtils
	{
		public static string transformToLocalPath(string serverPath, Dictionary<string, string> resourcesBaseFolders)
		{
			var localPath = serverPath;
			foreach (var item in resourcesBaseFolders)
			{
				if (serverPath.StartsWith(item.Key))
				{
					// Drops the matched key plus the one character after it: key "res", value
					// "Assets/" and "res/a.png" give "Assets/a.png", and "res" alone gives
					// "Assets/". The first matching key in dictionary order wins, and a path that
					// no key matches is returned unchanged.
					var bareServerRelativePath = serverPath.Substring(Math.Min(serverPath.Length, item.Key.Length + 1));
					localPath = item.Value + bareServerRelativePath;
					break;
				}
			}
			return localPath;
		}
	}
}
