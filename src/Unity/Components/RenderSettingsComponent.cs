/*
 * Registers the screen-resolution and graphics-quality settings and applies them to Unity's Screen
 * and QualitySettings. Resolutions travel as strings such as "1280x720@60Hz": AsString produces
 * them and ParseResolution reads them back. InitializeComponent creates both settings, subscribes
 * to their Changed events and applies the stored values at once through PullSettings.
 * DeinitializeComponent detaches the same handlers. The last parsed width and height are kept in
 * fields, and _fullscreen is only ever false in the shown code.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Game;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
  static class ResolutionExtension
  {
    /// <summary>
    /// ParseResolution relies on the 'x' and '@' separators of this format.
    /// </summary>
    public static string AsString(this Resolution r)
    {
      return r.width + "x" + r.height + "@" + r.refreshRate + "Hz";
    }
  }

  [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Settings")]
  class RenderSettingsComponent : GameComponent
  {
    /// <summary>
    /// UpdateQualitySettings applies these levels; Tablet and Low produce identical settings.
    /// </summary>
    public enum Quality
    {
      Tablet = 0,
      Low = 1,
      Medium = 2,
      High = 3
    }

    #region Fields

    public GameObject mainLight = null;
    public GameObject backLight = null;

    [NonSerialized]
    public Camera mainCamera = null;

    private int _width = 0;
    private int _height = 0;
    /// <summary>
    /// Nothing here assigns this after its initializer, so every SetResolution call requests
    /// windowed mode.
    /// </summary>
    private bool _fullscreen = false;

    #endregion Fields

    /// <summary>
    /// Picks the aspectRatios entry closest to width/height, keeping the earlier entry on ties
    /// because the comparison is strict. For example, 1366x768 gives about 1.7786, so 1.7777778 is
    /// chosen. A zero height never beats the first entry, so 1.3333334 is returned.
    /// </summary>
    public static float NearestAspectRatio(int width, int height)
    {
      float aspectRatio = (float)width / (float)height;

      float nearest = aspectRatios[0];

      foreach (float ratio in aspectRatios)
      {
        if (Mathf.Abs(aspectRatio - ratio) < Mathf.Abs(aspectRatio - nearest))
          nearest = ratio;
      }

      return nearest;
    }

    /// <summary>
    /// Static counterpart of the registration in InitializeComponent: it registers both settings
    /// with defaults on the given manager but subscribes to nothing.
    /// </summary>
    public static void InitSettings(SettingsManager settings)
    {
      var resolutions = Resolutions;

      var resolution = resolutions.Find(r => resolutions.IndexOf(Screen.width + "x" + Screen.height) == 0);
      // If no match is found, the first listed resolution is used; an empty list leaves resolution
      // null or empty.
      if (string.IsNullOrEmpty(resolution))
      {
        if (resolutions.Count > 0)
          resolution = resolutions[0];
      }
      settings.InitList("ScreenResolution", "Graphics", resolutions, resolution);
      settings.InitEnum("GraphicsQuality", "Graphics", Quality.Tablet);
    }

    /// <summary>
    /// Initialize new instance
    /// </summary>
    /// <returns>true, if successful</returns>
    public override bool InitializeComponent()
    {
      if (!base.InitializeComponent())
        return false;

      var resolutions = Resolutions;

      var resolution = resolutions.Find(r => resolutions.IndexOf(Screen.width + "x" + Screen.height) == 0);
      if (string.IsNullOrEmpty(resolution))
      {
        if (resolutions.Count > 0)
          resolution = resolutions[0];
      }

      GameApp.Settings.InitList("ScreenResolution", "Graphics", resolutions, resolution).Changed += ScreenResolutionChanged;
      GameApp.Settings.InitEnum("GraphicsQuality", "Graphics", Quality.Tablet).Changed += RenderSettingsComponent_Changed;

      PullSettings();
      return true;
    }

    /// <summary>
    /// Both settings are looked up by the names registered in InitializeComponent, so this must
    /// follow a successful initialization.
    /// </summary>
    public override void DeinitializeComponent()
    {
      GameApp.Settings.GetList("ScreenResolution").Changed -= ScreenResolutionChanged;
      GameApp.Settings.GetEnum<Quality>("GraphicsQuality").Changed -= RenderSettingsComponent_Changed;
    }

    /// <summary>
    /// Applies the stored values in order: it parses the saved resolution into the fields, sets the
    /// screen mode, then the quality level.
    /// </summary>
    private void PullSettings()
    {
      ParseResolution(GameApp.Settings.GetList("ScreenResolution").Value, out _width, out _height);

      Debug.Log("Loading RenderSettings..." + _width + "x" + _height + " Fullscreen:" + _fullscreen);
      Screen.SetResolution(_width, _height, _fullscreen);

      UpdateQualitySettings(GameApp.Settings.GetEnum<Quality>("GraphicsQuality").Value);
      UpdateRenderSettings();
    }

    private void UpdateRenderSettings()
    {
      if (mainCamera != null)
      {
      }
    }

    /// <summary>
    /// Handles GraphicsQuality changes and applies the new level immediately.
    /// </summary>
    private void RenderSettingsComponent_Changed(object sender, ValueChangedEventArgs<Quality> e)
    {
      UpdateQualitySettings(e.NewValue);
    }

    /// <summary>
    /// Maps each level onto anisotropic filtering, vsync (1 waits for every vertical blank) and the
    /// MSAA sample count; an undefined enum value matches no case and changes nothing.
    /// </summary>
    private void UpdateQualitySettings(Quality quality)
    {
      switch (quality)
      {
        case Quality.Tablet:
          QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
          QualitySettings.vSyncCount = 0;
          QualitySettings.antiAliasing = 0;
          break;
        case Quality.Low:
          QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
          QualitySettings.vSyncCount = 0;
          QualitySettings.antiAliasing = 0;
          break;
        case Quality.Medium:
          QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
          QualitySettings.vSyncCount = 0;
          QualitySettings.antiAliasing = 2;
          break;
        case Quality.High:
          QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
          QualitySettings.vSyncCount = 1;
          QualitySettings.antiAliasing = 8;
          break;
      }
    }

    /// <summary>
    /// Offers only the current display mode, so the resolution setting has a single choice; each
    /// access builds a new list.
    /// </summary>
    public static List<string> Resolutions
    {
      get
      {
        return new List<string>() { Screen.currentResolution.AsString() };
      }
    }

    /// <summary>
    /// Stores the parsed size in the fields and applies it right away with the current _fullscreen
    /// value.
    /// </summary>
    private void ScreenResolutionChanged(object sender, ValueChangedEventArgs<string> e)
    {
      Debug.Log(e.OldValue + " -> " + e.NewValue);
      ParseResolution(e.NewValue, out _width, out _height);

      Debug.Log("Setting Resolution..." + _width + "x" + _height + " Fullscreen:" + _fullscreen);
      Screen.SetResolution(_width, _height, _fullscreen);
    }

    /// <summary>
    /// Takes the width from the text before 'x' and the height from between 'x' and '@', so
    /// "1280x720@60Hz" gives 1280 and 720. Empty input, or input missing either separator, falls
    /// back to the first entry of Screen.resolutions; non-numeric parts make int.Parse throw.
    /// </summary>
    private void ParseResolution(string resolution, out int width, out int height)
    {
      if (string.IsNullOrEmpty(resolution))
      {
        width = Screen.resolutions[0].width;
        height = Screen.resolutions[0].height;
        return;
      }

      int x = resolution.IndexOf('x');
      int at = resolution.IndexOf('@');

      // IndexOf returns -1 when a separator is absent, and x > 0 also rejects an empty width part.
      if (x > 0 && at > 0)
      {
        width = int.Parse(resolution.Substring(0, x));
        height = int.Parse(resolution.Substring(x + 1, at - x - 1));
      }
      else
      {
        width = Screen.resolutions[0].width;
        height = Screen.resolutions[0].height;
      }
    }

    public override void UpdateComponent(float dt)
    {
      base.UpdateComponent(dt);
    }

    /// <summary>
    /// Width/height ratios 4:3, 3:2, 16:9, 16:10 and 7:3; their order matters only for ties in
    /// NearestAspectRatio.
    /// </summary>
    private static List<float> aspectRatios = new List<float>() {
            1.3333334f,
            1.5f,
            1.7777778f,
            1.6f,
            2.3333333f
        };
  }
}
