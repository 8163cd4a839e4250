/*
 * Holds the app's six named colour themes and hands them out by ThemeType. Each theme getter
 * builds a MudTheme whose light and dark palettes are copies of one source palette. The Allatec
 * and Banano sources override chosen colours on MudBlazor's default palettes, while the greyscale
 * sources grey an Allatec palette first and then override. The lookup tables read the theme
 * getters when the class is first used, and SetFromSettings puts the stored palettes onto a
 * caller's theme.
 */
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Data.Static.Internal;

namespace Renbelia;

public static class RenbeliaMudPalettes
{

  /// <summary>
  /// GetThemeDisplayName throws KeyNotFoundException for any ThemeType that has no entry here.
  /// </summary>
  static Dictionary<ThemeType, string> display_name_lookup = new()
  {
    { ThemeType.allatec, "Allatec Default" },
    { ThemeType.allatec_dark, "Allatec Dark" },
    { ThemeType.banano, "Banano" },
    { ThemeType.banano_dark, "Banano Dark" },
    { ThemeType.grayscale, "Grayscale" },
    { ThemeType.grayscale_dark, "Grayscale Dark" },
  };

  /// <summary>
  /// Filled once at type initialisation, so every call for the same ThemeType returns the same
  /// MudTheme object and the same palette instances.
  /// </summary>
  static Dictionary<ThemeType, MudTheme> theme_lookup = new()
  {
    { ThemeType.allatec, Allatec},
    { ThemeType.allatec_dark, AllatecDark},
    { ThemeType.banano, Banano},
    { ThemeType.banano_dark, BananoDark},
    { ThemeType.grayscale, Grayscale},
    { ThemeType.grayscale_dark, GrayscaleDark},
  };

  /// <summary>
  /// A new member needs an entry in both lookup tables, or the lookups for it throw
  /// KeyNotFoundException.
  /// </summary>
  public enum ThemeType
  {
    allatec,
    allatec_dark,
    banano,
    banano_dark,
    grayscale,
    grayscale_dark,
  }
  public enum NewColors
  {
    Logo1,
    Logo2,
    Logo3
  }
  public enum BrightnessModifiers
  {
    light,
    dark
  }
  public static string GetThemeDisplayName(ThemeType theme)
  {
    return display_name_lookup[theme];
  }
  /// <summary>
  /// Assigns the table's own palette objects, so the caller's theme shares them with the lookup. A
  /// later colour change on that theme also shows up the next time a theme is set from the same
  /// ThemeType.
  /// </summary>
  public static void SetFromSettings(this MudTheme theme, ThemeType theme_t)
  {
    MudTheme t = GetThemeFromEnum(theme_t);
    theme.PaletteLight = t.PaletteLight;
    theme.PaletteDark = t.PaletteDark;
  }
  private static MudTheme GetThemeFromEnum(ThemeType theme)
  {
    return theme_lookup[theme];
  }
  /// <summary>
  /// The same light palette serves both modes. Each read of AllatecPalette builds a separate Palette
  /// object with equal values.
  /// </summary>
  static MudTheme Allatec
  {
    get
    {
      return new()
      {
        PaletteLight = AllatecPalette.CopyTo<PaletteLight>(),
        PaletteDark = AllatecPalette.CopyTo<PaletteDark>(),
      };
    }
  }
  /// <summary>
  /// Starts from a fresh default MudTheme on every read, so colours not set here are MudBlazor's
  /// light defaults.
  /// </summary>
  static Palette AllatecPalette
  {
    get
    {
      Palette p = new MudTheme().PaletteLight;

      p.TextPrimary = RenbeliaCommonColors.VeryDarkGray;
      p.TextSecondary = RenbeliaCommonColors.AllatecBlueDark50;

      p.Primary = RenbeliaCommonColors.AllatecBlue;
      p.Secondary = RenbeliaCommonColors.AllatecBlueLight20;
      p.Tertiary = RenbeliaCommonColors.AllatecBlue;
      p.Info = RenbeliaCommonColors.AllatecBlueDark10;
      p.Error = RenbeliaCommonColors.AllatecCoralDark20;
      p.Warning = RenbeliaCommonColors.SunOrangeDark10;

      p.Background = RenbeliaCommonColors.VeryLightGray10;
      p.BackgroundGray = RenbeliaCommonColors.Gray;
      p.Surface = RenbeliaCommonColors.BrightWhite;

      p.AppbarBackground = RenbeliaCommonColors.AllatecBlueDark50;
      p.AppbarText = RenbeliaCommonColors.White;

      p.Success = RenbeliaCommonColors.AllatecGreen;

      p.DrawerBackground = RenbeliaCommonColors.AllatecBlueDark50;
      p.DrawerIcon = RenbeliaCommonColors.AllatecBlueDark10;
      p.DrawerText = RenbeliaCommonColors.AllatecBlueLight10;


      return p;
    }
  }
  /// <summary>
  /// Both slots hold copies of the dark source, so this theme shows dark colours whichever of its
  /// two palettes MudBlazor uses.
  /// </summary>
  static MudTheme AllatecDark
  {
    get
    {
      return new()
      {
        PaletteLight = AllatecPaletteDark.CopyTo<PaletteLight>(),
        PaletteDark = AllatecPaletteDark.CopyTo<PaletteDark>(),
      };
    }
  }
  static Palette AllatecPaletteDark
  {
    get
    {
      // Starts from MudBlazor's default dark palette, so unset colours are the dark defaults, not
      // AllatecPalette's values.
      Palette p = new MudTheme().PaletteDark;

      p.TextPrimary = RenbeliaCommonColors.White;
      p.TextSecondary = RenbeliaCommonColors.AllatecBlueLight30;

      p.Primary = RenbeliaCommonColors.AllatecBlue;
      p.Secondary = RenbeliaCommonColors.AllatecBlueLight20;
      p.Tertiary = RenbeliaCommonColors.AllatecBlue;
      p.Info = RenbeliaCommonColors.AllatecBlueLight30;
      p.Error = RenbeliaCommonColors.AllatecRedLight10;
      p.Warning = RenbeliaCommonColors.SunOrange;

      p.Background = RenbeliaCommonColors.VeryDarkGray;
      p.BackgroundGray = RenbeliaCommonColors.DarkGray;
      p.Surface = RenbeliaCommonColors.DarkGray;

      p.AppbarBackground = RenbeliaCommonColors.AllatecBlueDark50;
      p.AppbarText = RenbeliaCommonColors.White;

      p.Success = RenbeliaCommonColors.AllatecGreenLight10;

      p.DrawerBackground = RenbeliaCommonColors.AllatecBlueDark50;
      p.DrawerIcon = RenbeliaCommonColors.AllatecBlueDark10;
      p.DrawerText = RenbeliaCommonColors.AllatecBlueLight10;


      return p;
    }
  }
  /// <summary>
  /// The two slots come from two separate reads of BananoPalette, each a fresh object, so editing
  /// one slot leaves the other alone.
  /// </summary>
  static MudTheme Banano
  {
    get
    {
      return new()
      {
        PaletteLight = BananoPalette.CopyTo<PaletteLight>(),
        PaletteDark = BananoPalette.CopyTo<PaletteDark>(),
      };
    }
  }
  static Palette BananoPalette
  {
    get
    {
      Palette p = new MudTheme().PaletteLight;

      p.TextPrimary = RenbeliaCommonColors.VeryDarkGray;
      p.TextSecondary = RenbeliaCommonColors.JungleGreenDark20;

      p.Primary = RenbeliaCommonColors.JungleGreen;
      p.Secondary = RenbeliaCommonColors.BananoYellow;
      p.Tertiary = RenbeliaCommonColors.BananoYellow;
      p.Info = RenbeliaCommonColors.AllatecBlue;
      p.Error = RenbeliaCommonColors.AllatecCoralDark10;
      p.Warning = RenbeliaCommonColors.SunOrangeDark10;

      p.Background = RenbeliaCommonColors.VeryLightGray10;
      p.BackgroundGray = RenbeliaCommonColors.Gray;
      p.Surface = RenbeliaCommonColors.BrightWhite;

      p.AppbarBackground = RenbeliaCommonColors.JungleGreenDark20;
      p.AppbarText = RenbeliaCommonColors.White;

      p.Success = RenbeliaCommonColors.JungleGreen;

      p.DrawerBackground = RenbeliaCommonColors.JungleGreenDark20;
      p.DrawerIcon = RenbeliaCommonColors.BananoYellowDark10;
      p.DrawerText = RenbeliaCommonColors.BananoYellowLight10;
      // Only this palette overrides Dark. The others keep the default Dark colour, or its greyed
      // form in the greyscale themes.
      p.Dark = RenbeliaCommonColors.JungleGreenDark30;

      return p;
    }
  }
  static MudTheme BananoDark
  {
    get
    {
      return new()
      {
        PaletteLight = BananoPaletteDark.CopyTo<PaletteLight>(),
        PaletteDark = BananoPaletteDark.CopyTo<PaletteDark>(),
      };
    }
  }
  static Palette BananoPaletteDark
  {
    get
    {
      // Unset colours here are MudBlazor's dark defaults, as in the Allatec dark source.
      Palette p = new MudTheme().PaletteDark;

      p.TextPrimary = RenbeliaCommonColors.White;
      p.TextSecondary = RenbeliaCommonColors.BananoYellowLight10;

      p.Primary = RenbeliaCommonColors.JungleGreen;
      p.Secondary = RenbeliaCommonColors.JungleGreenLight10;
      p.Tertiary = RenbeliaCommonColors.BananoYellow;
      p.Info = RenbeliaCommonColors.AllatecBlue;
      p.Error = RenbeliaCommonColors.AllatecCoralDark10;
      p.Warning = RenbeliaCommonColors.SunOrange;

      p.Background = RenbeliaCommonColors.VeryDarkGray;
      p.BackgroundGray = RenbeliaCommonColors.DarkGray;
      p.Surface = RenbeliaCommonColors.VeryDarkGray10;

      p.AppbarBackground = RenbeliaCommonColors.Black;
      p.AppbarText = RenbeliaCommonColors.BananoYellow;

      p.Success = RenbeliaCommonColors.JungleGreen;

      p.DrawerBackground = RenbeliaCommonColors.Black;
      p.DrawerIcon = RenbeliaCommonColors.BananoYellowDark10;
      p.DrawerText = RenbeliaCommonColors.BananoYellowLight10;


      return p;
    }
  }
  /// <summary>
  /// Greying always returns a PaletteLight, so the CopyTo calls here are what give the dark slot a
  /// PaletteDark.
  /// </summary>
  static MudTheme Grayscale
  {
    get
    {
      return new()
      {
        PaletteLight = GrayscalePalette.CopyTo<PaletteLight>(),
        PaletteDark = GrayscalePalette.CopyTo<PaletteDark>(),
      };
    }
  }
  static Palette GrayscalePalette
  {
    get
    {
      // Every colour not overridden below is the greyed form of the matching Allatec colour. The
      // overrides come after the conversion, so the conversion never touches them.
      Palette p = AllatecPalette.ToGreyscale();

      p.Background = RenbeliaCommonColors.VeryLightGray10;
      p.BackgroundGray = RenbeliaCommonColors.VeryLightGray;
      p.Surface = RenbeliaCommonColors.White;

      p.TextPrimary = RenbeliaCommonColors.Black;
      p.TextSecondary = RenbeliaCommonColors.VeryDarkGray10;

      p.Primary = RenbeliaCommonColors.LightGray;
      p.Secondary = RenbeliaCommonColors.Gray;
      p.Tertiary = RenbeliaCommonColors.Gray;
      // Info and Primary differ by one step of grey, which keeps the two apart in the light
      // greyscale theme.
      p.Info = RenbeliaCommonColors.LightGray10;
      p.Error = RenbeliaCommonColors.VeryDarkGray;
      p.Warning = RenbeliaCommonColors.VeryDarkGray10;

      p.AppbarBackground = RenbeliaCommonColors.Black10;
      p.AppbarText = RenbeliaCommonColors.White;
      p.DrawerBackground = RenbeliaCommonColors.Black10;
      p.DrawerIcon = RenbeliaCommonColors.DarkGray;
      p.DrawerText = RenbeliaCommonColors.LightGray;

      p.Success = RenbeliaCommonColors.DarkGray;

      return p;
    }
  }
  static MudTheme GrayscaleDark
  {
    get
    {
      return new()
      {
        PaletteLight = GrayscalePaletteDark.CopyTo<PaletteLight>(),
        PaletteDark = GrayscalePaletteDark.CopyTo<PaletteDark>(),
      };
    }
  }
  static Palette GrayscalePaletteDark
  {
    get
    {
      // Greyed from the Allatec dark palette, so colours not set below come from that palette.
      Palette p = AllatecPaletteDark.ToGreyscale();

      // Background and BackgroundGray share one colour here, unlike in the light greyscale
      // palette.
      p.Background = RenbeliaCommonColors.Black10;
      p.BackgroundGray = RenbeliaCommonColors.Black10;
      p.Surface = RenbeliaCommonColors.VeryDarkGray;

      p.TextPrimary = RenbeliaCommonColors.LightGray;
      p.TextSecondary = RenbeliaCommonColors.VeryLightGray10;

      p.Primary = RenbeliaCommonColors.LightGray10;
      p.Secondary = RenbeliaCommonColors.VeryLightGray;
      p.Tertiary = RenbeliaCommonColors.Gray;
      p.Info = RenbeliaCommonColors.LightGray;
      p.Error = RenbeliaCommonColors.LightGray10;
      p.Warning = RenbeliaCommonColors.LightGray10;

      p.AppbarBackground = RenbeliaCommonColors.Black;
      p.AppbarText = RenbeliaCommonColors.White;
      p.DrawerBackground = RenbeliaCommonColors.Black;
      p.DrawerIcon = RenbeliaCommonColors.DarkGray;
      p.DrawerText = RenbeliaCommonColors.LightGray;

      p.Success = RenbeliaCommonColors.LightGray10;

      // The action colours are set only in this palette. Elsewhere they keep the base palette's
      // values; here they replace the greyed ones.
      p.ActionDisabled = RenbeliaCommonColors.Gray;
      p.ActionDefault = RenbeliaCommonColors.LightGray;

      return p;
    }
  }
}
