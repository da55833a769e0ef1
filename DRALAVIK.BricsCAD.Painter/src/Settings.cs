/*
 * Holds process-wide 2D and 3D settings objects that must be supplied through Init before Instance
 * is read; reading an unset Instance throws NotSupportedException.
 */
using System;

namespace DRALAVIK.BricsCAD.Painter
{
  public class Settings2D
  {
    private static ISettings2D instance;
    internal static ISettings2D Instance
    {
      get
      {
        if (instance == null)
        {
          throw new NotSupportedException("DRALAVIK.BricsCAD.Painter.Settings2D not initialised!");
        }
        return instance;
      }
    }

    /// <summary>
    /// Init may be called again to replace the settings; passing null makes Instance throw again.
    /// </summary>
    public static void Init(ISettings2D settings)
    {
      instance = settings;
    }
  }

  public class Settings3D
  {
    private static ISettings3D instance;
    internal static ISettings3D Instance
    {
      get
      {
        if (instance == null)
        {
          throw new NotSupportedException("DRALAVIK.BricsCAD.Painter.Settings3D not initialised!");
        }
        return instance;
      }
    }

    public static void Init(ISettings3D settings)
    {
      instance = settings;
    }
  }
}
