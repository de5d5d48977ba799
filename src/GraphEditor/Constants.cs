/*
 * Lists the CommandName constants of every type in SMBase's assembly that SMBase is assignable
 * from. The array is built on first read and cached for later reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Data.Server;

namespace GraphEditor
{
	public static class Constants
	{
		private static string[] _serverMessageCommandNames;
		public static string[] serverMessageCommandNames
		{
			get
			{
				if (_serverMessageCommandNames == null)
				{
					var smType = typeof(SMBase);
					// IsAssignableFrom also matches SMBase itself and types without a CommandName
					// field; the loop below skips those.
					var types = new List<Type>(smType.Assembly.GetTypes()).FindAll(smType.IsAssignableFrom);
					var list = new List<string>();
					foreach (var type in types)
					{
						var @field = type.GetField("CommandName", BindingFlags.Public | BindingFlags.Static);
						if (@field != null)
						{
							list.Add(@field.GetRawConstantValue().ToString());
						}
					}
					_serverMessageCommandNames = list.ToArray();
				}
				return _serverMessageCommandNames;
			}
		}
	}
}
