/*
 * Declares random index generation bounded above only, or bounded below and above.
 */
namespace Platform {
    public interface IPlatformRandomizer {
        int randomIndex(int maximum);
        int randomIndex(int minimum, int maximum);
    }
}
