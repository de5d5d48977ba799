/// <summary>
/// Splits a weapon template on ';' into right and left names: "sword;shield" gives sword and
/// shield, "sword" gives sword and an empty string, and null or empty input gives two empty
/// strings.
/// </summary>
public static class WeaponsFactoryHelper
{
    public static void getWeaponsName(string weaponsTemplate, out string weaponRight, out string weaponLeft)
    {
        weaponsTemplate = string.IsNullOrEmpty(weaponsTemplate) ? ";" : weaponsTemplate;
        var weapons = weaponsTemplate.Split(';');
        weaponRight = weapons.Length > 0 ? weapons[0] : string.Empty;
        weaponLeft = weapons.Length > 1 ? weapons[1] : string.Empty;
    }
}
