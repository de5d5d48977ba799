/*
 * Reads text assets from Unity Resources folders, returning their bytes or text, or null when no
 * TextAsset exists at the path.
 */
using UnityEngine;

namespace Platform
{
	public class ResourceLoader : IStorage
	{
		public ResourceLoader()
		{
		}

		public byte[] readFile(string fileName)
		{
			var textAsset = UnityEngine.Resources.Load<TextAsset>(fileName);
			if (textAsset != null)
			{
				return textAsset.bytes;
			}

			return null;
		}

        public string readText(string fileName)
        {
            var textAsset = UnityEngine.Resources.Load<TextAsset>(fileName);
            if (textAsset != null)
            {
                return textAsset.text;
            }

            return null;
        }

		/// <summary>
		/// Checks existence by loading the asset, so it costs as much as a read. Paths are relative
		/// to a Resources folder and leave out the file extension.
		/// </summary>
		public bool fileExists(string fileName)
		{
			var textAsset = UnityEngine.Resources.Load<TextAsset>(fileName);

			return textAsset != null;
		}
	}
}
