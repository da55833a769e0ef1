/*
 * Tests the support temperature rules by building a support whose route feature leads to a pipe
 * run, setting temperature properties on that run and checking the number each rule returns. One
 * test reaches the rule through a name registered in GenericHelper.CatalogRules and GetDataByRule.
 * The others call AttributeValue on the rule classes directly, including inputs with no run or no
 * support.
 */
using System;
using DRALAVIK.SP3D.Content.Support.Rules;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Route.Middle;
using Ingr.SP3D.Support.Middle;
using Xunit;

namespace DRALAVIK.Tests.Smart3D
{
    using Support = Ingr.SP3D.Support.Middle.Support;

    public class RulesTests
    {
        /// <summary>A support on a route feature whose path specification leads to the pipe run.</summary>
        internal static Support SupportOn(PipeRun run)
        {
            var feature = new RouteFeature();
            // The relation is not kept in a variable. The tests at 53 and 55 show the rules find
            // the run only when this PathSpecification relation exists.
            new RelationCollection("PathSpecification", null, feature, run);
            return new Support(new BusinessObject(), feature);
        }

        [Fact]
        public void TemperatureRule_GivesHighestRunTemperature_ThroughTheCatalogBinding()
        {
            var run = new PipeRun();
            run.SetPropertyValue(new PropertyValueDouble("IJProcessDataInfo", "DesignMaxTemp", 420.0));
            // Insulation at 450.5 is above DesignMaxTemp at 420.0, so the expected 450.5 shows the
            // rule takes the highest of the run's temperatures.
            run.SetPropertyValue(new PropertyValueDouble("IJRteInsulation", "InsulationTemperature", 450.5));
            // A string value under a temperature name; the expected 450.5 shows it does not enter
            // the result.
            run.SetPropertyValue(new PropertyValueString("IJProcessDataInfo", "OperatingMaxTemp", "hot"));
            Support support = SupportOn(run);
            // Registers the rule name against an assembly-and-class string, which lets
            // GetDataByRule resolve "TestTemperatureRule" to GetTemperature.
            GenericHelper.CatalogRules["TestTemperatureRule"] = "DRALAVIK.SP3D.Content.Support.Rules,DRALAVIK.SP3D.Content.Support.Rules.GetTemperature";

            // GetDataByRule returns true on success and hands the value back through the out
            // parameter.
            Assert.True(new GenericHelper(support).GetDataByRule("TestTemperatureRule", support, out double temperature));
            Assert.Equal(450.5, temperature);
        }

        [Fact]
        public void TemperatureRule_GivesZero_WhenNoRunOrNoSupport()
        {
            // This support's feature has no PathSpecification relation, so no run can be reached.
            var withoutRun = new Support(new RouteFeature());

            // Both a support without a run and a plain pipe run in place of a support give 0.0
            // instead of throwing.
            Assert.Equal(0.0, new GetTemperature().AttributeValue(withoutRun).GetValue(0));
            Assert.Equal(0.0, new GetTemperature().AttributeValue(new PipeRun()).GetValue(0));
        }

        [Fact]
        public void ExampleRule_GivesDesignMaximum_AndThrowsWithoutPathSpecification()
        {
            var run = new PipeRun();
            run.SetPropertyValue(new PropertyValueDouble("IJProcessDataInfo", "DesignMaxTemp", 400.0));
            run.SetPropertyValue(new PropertyValueDouble("IJRteInsulation", "InsulationTemperature", 450.0));

            // GetTemperatureExample returns DesignMaxTemp (400.0) even though insulation is higher
            // (450.0), and 0.0 for a run with no values. Without the relation at all, it throws.
            Assert.Equal(400.0, new GetTemperatureExample().AttributeValue(SupportOn(run)).GetValue(0));
            Assert.Equal(0.0, new GetTemperatureExample().AttributeValue(SupportOn(new PipeRun())).GetValue(0));
            Assert.Throws<NullReferenceException>(() => new GetTemperatureExample().AttributeValue(new Support(new RouteFeature())));
        }
    }
}
