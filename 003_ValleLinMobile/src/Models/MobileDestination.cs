namespace ValleLin.Mobile.Models;

/// <summary>
/// The screens the shell can show; the bottom navigation, the More page and the module menus pick
/// one.
/// </summary>
public enum MobileDestination
{
    Overview,
    Lines,
    Activity,
    More,
    Account,
    Inventory,
    Purchasing,
    Items
}
