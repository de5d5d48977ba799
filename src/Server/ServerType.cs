/*
 * Names the two server kinds, Game and Chat, with explicit values 0 and 1.
 */
namespace Server {
    public enum ServerType {
        Game = 0,
        Chat = 1
    }
}
