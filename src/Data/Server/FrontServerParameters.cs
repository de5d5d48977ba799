/*
 * Plain endpoint record: an id, a host and a list of ports.
 */
using System.Collections.Generic;

namespace Data.Server
{
	public class FrontServerParameters
	{
		public string id;
		public List<int> port;
		public string host;
	}
}
