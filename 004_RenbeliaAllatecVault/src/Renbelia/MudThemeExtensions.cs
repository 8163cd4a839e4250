/*
 * Makes greyed copies of MudBlazor colours and palettes, and moves palettes between the light and
 * dark palette types. Greying a palette builds a fresh PaletteLight and passes each listed colour
 * through the per-colour blend; colour text is parsed into a MudColor and formatted back.
 * SwapLightDarkThemes relies on CopyTo, which uses reflection to copy each readable and writable
 * Palette property into a new instance of the requested type.
 */
using MudBlazor;
using MudBlazor.Utilities;

namespace Renbelia
{
  public static class MudThemeExtensions
  {
    public static Palette ToGreyscale(this Palette theme, float greyscale_modifier = 1.0f)
    {
      // The result is always a PaletteLight, whatever kind theme is. Any property not assigned
      // below keeps PaletteLight's default, not the source value.
      Palette empty = new PaletteLight();
      empty.LinesInputs = theme.LinesInputs.ToGreyscale(greyscale_modifier);
      empty.TableLines = theme.TableLines.ToGreyscale(greyscale_modifier);
      empty.TableStriped = theme.TableStriped.ToGreyscale(greyscale_modifier);
      empty.TableHover = theme.TableHover.ToGreyscale(greyscale_modifier);
      empty.Divider = theme.Divider.ToGreyscale(greyscale_modifier);
      empty.DividerLight = theme.DividerLight.ToGreyscale(greyscale_modifier);
      empty.PrimaryDarken = theme.PrimaryDarken.ToGreyscale(greyscale_modifier);
      empty.PrimaryLighten = theme.PrimaryLighten.ToGreyscale(greyscale_modifier);
      empty.SecondaryDarken = theme.SecondaryDarken.ToGreyscale(greyscale_modifier);
      empty.SecondaryLighten = theme.SecondaryLighten.ToGreyscale(greyscale_modifier);
      empty.TertiaryDarken = theme.TertiaryDarken.ToGreyscale(greyscale_modifier);
      empty.TertiaryLighten = theme.TertiaryLighten.ToGreyscale(greyscale_modifier);
      empty.InfoDarken = theme.InfoDarken.ToGreyscale(greyscale_modifier);
      empty.LinesDefault = theme.LinesDefault.ToGreyscale(greyscale_modifier);
      empty.InfoLighten = theme.InfoLighten.ToGreyscale(greyscale_modifier);
      empty.SuccessLighten = theme.SuccessLighten.ToGreyscale(greyscale_modifier);
      empty.WarningDarken = theme.WarningDarken.ToGreyscale(greyscale_modifier);
      empty.WarningLighten = theme.WarningLighten.ToGreyscale(greyscale_modifier);
      empty.ErrorDarken = theme.ErrorDarken.ToGreyscale(greyscale_modifier);
      empty.ErrorLighten = theme.ErrorLighten.ToGreyscale(greyscale_modifier);
      empty.DarkDarken = theme.DarkDarken.ToGreyscale(greyscale_modifier);
      empty.DarkLighten = theme.DarkLighten.ToGreyscale(greyscale_modifier);
      // HoverOpacity is a number, not a colour, so it is carried over unchanged.
      empty.HoverOpacity = theme.HoverOpacity;
      empty.GrayDefault = theme.GrayDefault.ToGreyscale(greyscale_modifier);
      empty.GrayLight = theme.GrayLight.ToGreyscale(greyscale_modifier);
      empty.GrayLighter = theme.GrayLighter.ToGreyscale(greyscale_modifier);
      empty.GrayDark = theme.GrayDark.ToGreyscale(greyscale_modifier);
      empty.GrayDarker = theme.GrayDarker.ToGreyscale(greyscale_modifier);
      empty.SuccessDarken = theme.SuccessDarken.ToGreyscale(greyscale_modifier);
      empty.AppbarText = theme.AppbarText.ToGreyscale(greyscale_modifier);
      empty.AppbarBackground = theme.AppbarBackground.ToGreyscale(greyscale_modifier);
      empty.DrawerIcon = theme.DrawerIcon.ToGreyscale(greyscale_modifier);

      empty.Black = theme.Black.ToGreyscale(greyscale_modifier);
      empty.White = theme.White.ToGreyscale(greyscale_modifier);
      empty.Primary = theme.Primary.ToGreyscale(greyscale_modifier);
      empty.PrimaryContrastText = theme.PrimaryContrastText.ToGreyscale(greyscale_modifier);
      empty.Secondary = theme.Secondary.ToGreyscale(greyscale_modifier);
      empty.SecondaryContrastText = theme.SecondaryContrastText.ToGreyscale(greyscale_modifier);
      empty.Tertiary = theme.Tertiary.ToGreyscale(greyscale_modifier);
      empty.TertiaryContrastText = theme.TertiaryContrastText.ToGreyscale(greyscale_modifier);
      empty.Info = theme.Info.ToGreyscale(greyscale_modifier);
      empty.InfoContrastText = theme.InfoContrastText.ToGreyscale(greyscale_modifier);
      empty.Success = theme.Success.ToGreyscale(greyscale_modifier);
      empty.SuccessContrastText = theme.SuccessContrastText.ToGreyscale(greyscale_modifier);
      empty.Warning = theme.Warning.ToGreyscale(greyscale_modifier);
      empty.WarningContrastText = theme.WarningContrastText.ToGreyscale(greyscale_modifier);
      empty.Error = theme.Error.ToGreyscale(greyscale_modifier);
      empty.ErrorContrastText = theme.ErrorContrastText.ToGreyscale(greyscale_modifier);
      empty.Dark = theme.Dark.ToGreyscale(greyscale_modifier);
      empty.DarkContrastText = theme.DarkContrastText.ToGreyscale(greyscale_modifier);
      empty.TextPrimary = theme.TextPrimary.ToGreyscale(greyscale_modifier);
      empty.TextSecondary = theme.TextSecondary.ToGreyscale(greyscale_modifier);
      empty.TextDisabled = theme.TextDisabled.ToGreyscale(greyscale_modifier);
      empty.ActionDefault = theme.ActionDefault.ToGreyscale(greyscale_modifier);
      empty.ActionDisabled = theme.ActionDisabled.ToGreyscale(greyscale_modifier);
      empty.ActionDisabledBackground = theme.ActionDisabledBackground.ToGreyscale(greyscale_modifier);
      empty.Background = theme.Background.ToGreyscale(greyscale_modifier);
      empty.BackgroundGray = theme.BackgroundGray.ToGreyscale(greyscale_modifier);
      empty.Surface = theme.Surface.ToGreyscale(greyscale_modifier);
      empty.DrawerBackground = theme.DrawerBackground.ToGreyscale(greyscale_modifier);
      empty.DrawerText = theme.DrawerText.ToGreyscale(greyscale_modifier);
      empty.OverlayDark = theme.OverlayDark.ToGreyscale(greyscale_modifier);
      empty.OverlayLight = theme.OverlayLight.ToGreyscale(greyscale_modifier);

      return empty;
    }

    /// <summary>
    /// The modifier blends each channel between its own value (at 0) and the plain mean of the
    /// three channels (at 1); alpha is kept. For example, (200, 100, 0) has mean 100, so at 1 it
    /// becomes (100, 100, 100) and at 0.5 it becomes (150, 100, 50).
    /// </summary>
    public static MudColor ToGreyscale(this MudColor color, float greyscale_modifier = 1.0f)
    {
      float hold_modifier = 1 - greyscale_modifier;
      // Integer division rounds the mean down, and the int casts at the end truncate too.
      int heldR_and_B = (color.R + color.G + color.B) / 3;
      float resultR = (color.R * hold_modifier) + (heldR_and_B * greyscale_modifier);
      float resultG = (color.G * hold_modifier) + (heldR_and_B * greyscale_modifier);
      float resultB = (color.B * hold_modifier) + (heldR_and_B * greyscale_modifier);
      return new MudColor((int)resultR, (int)resultG, (int)resultB, color.A);
    }

    /// <summary>
    /// Parses the colour text into a MudColor, greys it and formats it back, so the result is in
    /// MudColor's string form whatever form came in.
    /// </summary>
    static string ToGreyscale(this string s, float greyscale_modifier = 1.0f)
    {
      return new MudColor(s).ToGreyscale(greyscale_modifier).ToString();
    }

    public static void SwapLightDarkThemes(this MudTheme t)
    {
      // The old light palette is held before PaletteLight is replaced, so it can still become the
      // new dark palette afterwards.
      Palette p = t.PaletteLight;
      t.PaletteLight = t.PaletteDark.CopyTo<PaletteLight>();
      t.PaletteDark = p.CopyTo<PaletteDark>();
    }

    /// <summary>
    /// The same colours in a palette of the other kind (light and dark palettes are separate
    /// types).
    /// </summary>
    public static T CopyTo<T>(this Palette palette) where T : Palette, new()
    {
      var ret = new T();
      // Properties are taken from typeof(Palette), so a property that only a subclass declares
      // keeps the new instance's default.
      foreach (var property in typeof(Palette).GetProperties().Where(x => x.CanRead && x.CanWrite))
      {
        property.SetValue(ret, property.GetValue(palette));
      }
      return ret;
    }
  }
}
