using Ingr.SP3D.Common.Middle.Services;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    /// <summary>
    /// Trace of the symbols: they run inside the host's middle tier, so lines go to its error log.
    /// </summary>
    public static class Common
    {
        public static void mylog(string strText, int lLevel = 100)
        {
            try
            {
                MiddleServiceProvider.ErrorLogger.Log($"DRALAVIK symbols [{lLevel}]: {strText}");
            }
            catch   // logging never breaks a symbol
            {
            }
        }
    }
}
