using System;
using System.Collections;
using System.Collections.Generic;

namespace Thirdparty
{
    /// <summary>
    /// Collects the partner sources; the partner is the first one a source knows. Social
    /// authentication waits for it a while and marks whether it went to the server.
    /// </summary>
    public static class PartnerHelper
    {
        private static readonly List<IPartnerSource> _sources = new List<IPartnerSource>();

        public static bool socialAuthenticated { get; set; }
        public static bool partnerSended { get; set; }

        public static void init()
        {
            _sources.Clear();
            socialAuthenticated = false;
            partnerSended = false;
        }

        /// <summary>
        /// A null source (a service that is no partner source) is ignored.
        /// </summary>
        public static void addNewPartner(IPartnerSource source)
        {
            if (source != null && !_sources.Contains(source))
                _sources.Add(source);
        }

        public static string partner
        {
            get
            {
                foreach (var source in _sources)
                {
                    var value = source.getPartner();
                    if (!string.IsNullOrEmpty(value))
                        return value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// A coroutine that ends when a partner is known or the milliseconds have passed.
        /// </summary>
        public static IEnumerator waitForPartner(int milliseconds)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (string.IsNullOrEmpty(partner) && DateTime.UtcNow < deadline)
                yield return null;
        }
    }
}
