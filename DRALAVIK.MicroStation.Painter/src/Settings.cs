/*
 * Holds the process-wide ISettings. Instance throws until Init is called, and Init(null) puts it
 * back in that state.
 */
using System;

namespace DRALAVIK.MicroStation.Painter
{
  public class Settings
  {
    private static ISettings instance;

    public static ISettings Instance
    {
      get
      {
        if (instance == null)
        {
          throw new NotSupportedException($"{nameof(DRALAVIK)}.{nameof(MicroStation)}.{nameof(Painter)}.{nameof(Settings)} not initialised!");
        }

        return instance;
      }
    }

    public static void Init(ISettings settings)
    {
      instance = settings;
    }
  }
}
