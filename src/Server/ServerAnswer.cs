/*
 * Carries a server reply as an error flag, an optional error type and the list of events returned.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;


namespace Server
{
    public class ServerAnswer
	{
		public bool error;
        public string errorType;
		public List<object> eventList;

        public ServerAnswer(List<object> eventsList, bool isError, string errorType = null)
		{
            error = isError;
            this.errorType = errorType;
            eventList = eventsList;
		}
	}
	

}// namespace Server
