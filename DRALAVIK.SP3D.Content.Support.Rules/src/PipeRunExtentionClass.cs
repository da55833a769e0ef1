/*
 * Adds PipeRun extension methods for reading temperatures. TryGetDoubleValueOrZero reads one
 * double property from a named interface and turns a missing value or any exception into 0.
 * GetMaxTemp reads nine temperature properties that way and returns the largest. Because missing
 * values count as 0, the result can't drop below 0 when any of the nine is absent.
 */
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Route.Middle;
using System;

namespace DRALAVIK.SP3D.Content.Support.Rules
{
    internal static class PipeRunExtentionClass
    {
        //***********************************************************************************
        // internal double TryGetDoubleValueOrZero(this PipeRun pipeRun, string InterfaceName,
        //                                                               string PropertyName)
        //
        // Description:
        //     Retrieves the double value from the given interface and property if and only if
        //     the value exists, else a value of zero is given.
        //
        // Return
        //     double, the value of the interface and property in double datatype if the value
        //     exists, else 0
        //
        //***********************************************************************************
        internal static double TryGetDoubleValueOrZero(this PipeRun pipeRun, string InterfaceName,
                                                                               string PropertyName)
        {
            // This starting value is returned unchanged when the read or the cast throws.
            double dReturn = 0;
            try
            {
                // A result that isn't a PropertyValueDouble makes the cast throw. A null result
                // makes .PropValue throw. Both cases end in the catch. The ?? 0 covers a property
                // that exists but whose PropValue is null.
                dReturn = ((PropertyValueDouble)pipeRun.GetPropertyValue(InterfaceName, PropertyName)).PropValue ?? 0;
            }
            catch (Exception) { }
            // Every failure above reaches here with dReturn still 0.
            return dReturn;
        }

        /// <summary>
        /// Compares steam-out, design, operating, testing, heat-tracing medium and insulation
        /// temperatures, and the minimum fields take part as well as the maximums.
        /// </summary>
        internal static double GetMaxTemp(this PipeRun pipeRun)
        {
            double dwSteamingOut      = pipeRun.TryGetDoubleValueOrZero("IJRteRouteExtendedCoating",
                                                                        "SteamoutTemperature");
            double dwDesignMaxTemp    = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                        "DesignMaxTemp");
            double dwDesignMinTemp    = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                        "DesignMinTemp");
            double dwOperatingMaxTemp = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                        "OperatingMaxTemp");
            double dwOperatingMinTemp = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                        "OperatingMinTemp");
            double dwTestingMaxTemp   = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                        "TestingMaxTemp");
            double dwTestingMinTemp   = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                        "TestingMinTemp");
            double dwHTMediumTemp     = pipeRun.TryGetDoubleValueOrZero("IJHeatTracingInfo",
                                                                        "HeatTracingMediumTemperature");
            double dwInsulationTemp   = pipeRun.TryGetDoubleValueOrZero("IJRteInsulation",
                                                                        "InsulationTemperature");

            // The nested Math.Max calls pick the largest of the nine. With design max 120,
            // operating max 90, steam-out 150 and the rest missing (read as 0), the result is 150.
            // If every value that is present is -40 and one is missing, the result is 0.
            return Math.Max(dwSteamingOut, 
                   Math.Max(dwDesignMaxTemp, 
                   Math.Max(dwDesignMinTemp, 
                   Math.Max(dwOperatingMaxTemp, 
                   Math.Max(dwOperatingMinTemp,
                   Math.Max(dwTestingMaxTemp,
                   Math.Max(dwTestingMinTemp,
                   Math.Max(dwHTMediumTemp, dwInsulationTemp))))))));
        }
    }
}
