/*
 * Holds one avatar entry's data; @default is escaped because default is a C# keyword.
 */
using System.Collections.Generic;
using Game.Requirements;

namespace Game.Avatar
{
    public class AvatarTemplate
    {
        public string image_id;
        public bool @default;
        public string open_message;
        public string group;
        public List<Requirement> reqs;
    }
}
