/*
 * Holds a public, mutable list of room strings that starts out empty.
 */
namespace GameGUI.Chat
{
    using System;
    using System.Collections.Generic;

    public class IgnoreRooms
    {
        public List<String> rooms = new List<string>();
    }
}
