using System;
using System.Linq;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Route.Middle;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.SP3D.Content.Support.Rules
{
    /// <summary>
    /// Minimal rule returning only the run's design maximum temperature.
    /// </summary>
    public class GetTemperatureExample : IHgrRule
    {
        // Rule Example for getting attribute Temperature

        public Array AttributeValue(BusinessObject boSupport)
        {
            //CREATE A SUPPORT MODELING HELPER CLASS TO GET ACCESS TO REQUIRED BUSINESS OBJECTS
            SupportHelper supportHelper         = new SupportHelper((global::Ingr.SP3D.Support.Middle.Support)boSupport);

            //GET REQUIRED BUSINESS OBJECT
            //GET SUPPORTED OBJECTS
            var SupportedObjects                = supportHelper.SupportedObjects;

            //FIND THE FIRST ROUTE FEATURE
            RouteFeature routeFeature           = SupportedObjects.FirstOrDefault(item => item is RouteFeature) as RouteFeature;

            //GET THE PIPERUN THRU THE PATH SPECIFICATION RELATIONSHIP
            BusinessObject boTarget             = routeFeature?.Relationships
                                                 .FirstOrDefault(item => item.RelationshipInfo
                                                                               .Name == "PathSpecification").TargetObjects[0];

            // Business logic

            // Get the attribute DesignMaxTemperature if it exists
            double dwMaxTemperature = ((PropertyValueDouble)(boTarget as PipeRun)
                                                            ?.GetPropertyValue("IJProcessDataInfo", 
                                                                               "DesignMaxTemp"))
                                                            ?.PropValue ?? 0;

            // Unlike GetTemperature, exceptions here are not caught: a missing PathSpecification
            // relationship, an empty target list or a non-double property throws to the caller. A
            // missing route feature or a target that is not a PipeRun gives zero.
            return new[] {dwMaxTemperature};
        }
    }
}
