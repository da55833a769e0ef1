/*
 * Computes a support's temperature attribute as a one-element array. It takes the first route
 * feature among the supported objects, follows that feature's "PathSpecification" relationship to
 * a pipe run, and returns the run's largest stored temperature from GetMaxTemp. Any break along
 * that path gives 0. The Log overloads walk the same objects, but their calls are compiled only
 * when DEBUG is defined.
 */
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Route.Middle;
using Ingr.SP3D.Support.Middle;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace DRALAVIK.SP3D.Content.Support.Rules
{
    /// <summary>
    /// Holds no fields, so each AttributeValue call works only from the support passed in.
    /// </summary>
    public class GetTemperature  : IHgrRule
    {
        /// <summary>
        /// Hands each set returned by GetAllSupportedObjectSets to the collection overload.
        /// </summary>
        [Conditional("DEBUG")]
        private void Log(global::Ingr.SP3D.Support.Middle.Support Support)
        {
            foreach (Collection<BusinessObject> BusinessObjectCollection in Support.GetAllSupportedObjectSets())
            {
                Log(BusinessObjectCollection);
            }
        }

        [Conditional("DEBUG")]
        private void Log(RouteFeature routeFeature)
        {
            // Finds the first relationship named PathSpecification. A null feature or no match
            // leaves rcPathSpec null, and the ?. steps below then carry null instead of throwing.
            RelationCollection rcPathSpec = routeFeature?.Relationships
                                                         .FirstOrDefault(item => item.RelationshipInfo
                                                                                     .Name == "PathSpecification");

            BusinessObject  boSource      = rcPathSpec?.Source;
            BusinessObject  boTarget      = rcPathSpec?.TargetObjects[0];
            // Here the run comes from the relationship's source, while AttributeValue takes it
            // from the first target.
            PipeRun         pipeRun       = boSource as PipeRun;

            if (pipeRun is null)
                return;

            // Each read gives 0 when the property is missing or unreadable, so these locals hold
            // the same nine inputs that GetMaxTemp compares.
            double dSteamingOut      = pipeRun.TryGetDoubleValueOrZero("IJRteRouteExtendedCoating",
                                                                       "SteamoutTemperature");
            double dDesignMaxTemp    = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                       "DesignMaxTemp");
            double dDesignMinTemp    = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                       "DesignMinTemp");
            double dOperatingMaxTemp = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                       "OperatingMaxTemp");
            double dOperatingMinTemp = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                       "OperatingMinTemp");
            double dTestingMaxTemp   = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                       "TestingMaxTemp");
            double dTestingMinTemp   = pipeRun.TryGetDoubleValueOrZero("IJProcessDataInfo",
                                                                       "TestingMinTemp");
            double dHTMediumTemp     = pipeRun.TryGetDoubleValueOrZero("IJHeatTracingInfo",
                                                                       "HeatTracingMediumTemperature");
            double dInsulationTemp   = pipeRun.TryGetDoubleValueOrZero("IJRteInsulation",
                                                                       "InsulationTemperature");
        }

        [Conditional("DEBUG")]
        private void Log(Collection<BusinessObject> BusinessObjectCollection)
        {
            foreach (RouteFeature item in BusinessObjectCollection)
            {
                // Null entries are skipped, and for the others only the relationship collection is
                // read.
                if (item != null)
                {
                    var relationships = item.Relationships;
                }
            }
        }
        [Conditional("DEBUG")]
        private void Log(PipeRun pipeRun)
        {
        }
        public Array AttributeValue(BusinessObject boSupport)
        {
            // The single slot starts at 0, so every path that doesn't reach a pipe run returns
            // {0}, including an exception caught below.
            double[] results = new double[1];
            try
            {
                // A null boSupport casts to null and is stopped by the check below. An object of
                // another type makes the cast throw, and the empty catch turns that into the 0
                // result.
                global::Ingr.SP3D.Support.Middle.Support support = (global::Ingr.SP3D.Support.Middle.Support)boSupport;
                if(support != null)
                {
                    SupportHelper              supportHelper      = new SupportHelper(support);
                    Collection<BusinessObject> SupportedObjects   = supportHelper.SupportedObjects;
                    // Only the first RouteFeature among the supported objects is used. With none,
                    // routeFeature is null and the ?. steps carry null down to pipeRun.
                    RouteFeature               routeFeature       = SupportedObjects.FirstOrDefault(item
                                                                                          => item is RouteFeature) as RouteFeature;
                    RelationCollection         rcPathSpec         = routeFeature?.Relationships
                                                                                .FirstOrDefault(item
                                                                                              => item.RelationshipInfo.Name == "PathSpecification");
                    // The first target must be a PipeRun; any other type becomes null through as,
                    // which gives 0.
                    PipeRun                    pipeRun            = rcPathSpec?.TargetObjects[0] as PipeRun;
                    // For example, a run whose largest stored temperature is 350 returns {350}.
                    results[0] = pipeRun != null ? pipeRun.GetMaxTemp() : 0;
                }
            }
            catch { }
            return results;
        }
    }
}
