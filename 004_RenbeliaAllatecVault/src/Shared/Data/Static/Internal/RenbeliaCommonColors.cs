/*
 * A fixed palette of MudBlazor colors, built once from hex strings when the class is first used
 * and shared as static readonly fields. Because the class is internal, the palette is visible only
 * inside this assembly. Colors come in families: a base color plus Dark and Light steps, whose
 * number grows as the step moves further from the base. The grays form a separate ladder running
 * from Black to BrightWhite.
 */
using MudBlazor.Utilities;

namespace Renbelia.Allatec.Vault.Shared.Data.Static.Internal;

internal static class RenbeliaCommonColors
{
    /// <summary>
    /// In the neutral ladder a numeric suffix moves lighter, not darker. Black10 (#15171A) is
    /// lighter than Black (#09090C), and VeryDarkGray20 is lighter than VeryDarkGray10. LightGray
    /// and VeryLightGray follow the same pattern.
    /// </summary>
    public static readonly MudColor Black = new MudColor("#09090C");
    public static readonly MudColor Black10 = new MudColor("#15171A");

    public static readonly MudColor VeryDarkGray = new MudColor("#212124");
    public static readonly MudColor VeryDarkGray10 = new MudColor("#33363A");
    public static readonly MudColor VeryDarkGray20 = new MudColor("#444D50");

    public static readonly MudColor DarkGray = new MudColor("#525255");
    
    public static readonly MudColor Gray = new MudColor("#808083");
    
    public static readonly MudColor LightGray = new MudColor("#8E9A9D");
    public static readonly MudColor LightGray10 = new MudColor("#A8B5B8");
    public static readonly MudColor LightGray20 = new MudColor("#C4D0D4");
    
    public static readonly MudColor VeryLightGray = new MudColor("#D0D2D4");
    public static readonly MudColor VeryLightGray10 = new MudColor("#ECEEF0");

    public static readonly MudColor White = new MudColor("#F9FAFC");
    public static readonly MudColor BrightWhite = new MudColor("#FCFEFF");

    /// <summary>
    /// This is the deepest family, with five dark and four light steps. Each dark step lowers green
    /// and blue, for example #10BADD to #009FC1 to #0085A6. Light steps raise the channels until
    /// they clamp at FF: blue reaches FF at Light20 and green at Light30, while red keeps climbing
    /// to D2.
    /// </summary>
    public static readonly MudColor AllatecBlue = new MudColor("#10BADD");
    public static readonly MudColor AllatecBlueDark10 = new MudColor("#009FC1");
    public static readonly MudColor AllatecBlueDark20 = new MudColor("#0085A6");
    public static readonly MudColor AllatecBlueDark30 = new MudColor("#006B8B");
    public static readonly MudColor AllatecBlueDark40 = new MudColor("#005372");
    public static readonly MudColor AllatecBlueDark50 = new MudColor("#003C59");
    public static readonly MudColor AllatecBlueLight10 = new MudColor("#78D6FA");
    public static readonly MudColor AllatecBlueLight20 = new MudColor("#96F2FF");
    public static readonly MudColor AllatecBlueLight30 = new MudColor("#B4FFFF");
    public static readonly MudColor AllatecBlueLight40 = new MudColor("#D2FFFF");

    /// <summary>
    /// This family has two steps on each side of the base.
    /// </summary>
    public static readonly MudColor AllatecGreen = new MudColor("#2AAA99");
    public static readonly MudColor AllatecGreenDark10 = new MudColor("#008F7F");
    public static readonly MudColor AllatecGreenDark20 = new MudColor("#007566");
    public static readonly MudColor AllatecGreenLight10 = new MudColor("#4EC6B4");
    public static readonly MudColor AllatecGreenLight20 = new MudColor("#6CE2CF");

    public static readonly MudColor AllatecCoral = new MudColor("#E7626A");
    public static readonly MudColor AllatecCoralDark10 = new MudColor("#C84752");
    public static readonly MudColor AllatecCoralDark20 = new MudColor("#AA2A3B");
    /// <summary>
    /// Same value as AllatecCoral itself.
    /// </summary>
    public static readonly MudColor AllatecCoralLight10 = new MudColor("#E7626A");
    public static readonly MudColor AllatecCoralLight20 = new MudColor("#FF7D83");

    /// <summary>
    /// Shares its values with the coral dark steps: base equals AllatecCoralDark20 and the light
    /// steps equal AllatecCoralDark10 and AllatecCoral.
    /// </summary>
    public static readonly MudColor AllatecRed = new MudColor("#AA2A3B");
    /// <summary>
    /// Only these two dark steps have values not shared with the coral family.
    /// </summary>
    public static readonly MudColor AllatecRedDark10 = new MudColor("#8C0125");
    public static readonly MudColor AllatecRedDark20 = new MudColor("#6F0011");
    public static readonly MudColor AllatecRedLight10 = new MudColor("#C84752");
    public static readonly MudColor AllatecRedLight20 = new MudColor("#E7626A");

    /// <summary>
    /// The light steps keep red at FF and raise green until it also clamps at FF in Light20
    /// (#FFFF5E).
    /// </summary>
    public static readonly MudColor BananoYellow = new MudColor("#FBDD11");
    public static readonly MudColor BananoYellowDark10 = new MudColor("#DCC100");
    public static readonly MudColor BananoYellowDark20 = new MudColor("#BEA600");
    public static readonly MudColor BananoYellowLight10 = new MudColor("#FFF93E");
    public static readonly MudColor BananoYellowLight20 = new MudColor("#FFFF5E");

    /// <summary>
    /// This family has three dark steps and two light ones.
    /// </summary>
    public static readonly MudColor JungleGreen = new MudColor("#4CBF4B");
    public static readonly MudColor JungleGreenDark10 = new MudColor("#29A331");
    public static readonly MudColor JungleGreenDark20 = new MudColor("#1B7A22");
    public static readonly MudColor JungleGreenDark30 = new MudColor("#145c19");
    public static readonly MudColor JungleGreenLight10 = new MudColor("#6ADB65");
    public static readonly MudColor JungleGreenLight20 = new MudColor("#88F880");

    /// <summary>
    /// Red stays at FF in the base and both light steps, so only green and blue change there.
    /// </summary>
    public static readonly MudColor SunOrange = new MudColor("#FFA800");
    public static readonly MudColor SunOrangeDark10 = new MudColor("#DF8E00");
    public static readonly MudColor SunOrangeDark20 = new MudColor("#C07400");
    public static readonly MudColor SunOrangeLight10 = new MudColor("#FFC331");
    public static readonly MudColor SunOrangeLight20 = new MudColor("#FFDF50");

    /// <summary>
    /// This color has no dark or light steps.
    /// </summary>
    public static readonly MudColor VeryLightGreen = new MudColor("#D9E1D8");
}
