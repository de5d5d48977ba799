/*
 * Holds the same name and cmd_id pair as SMBase, without the routing properties.
 */
using System;

namespace Data.Server
{
    public class ServerEventBase
    {
        public String name;
        public long cmd_id;
    }
}
