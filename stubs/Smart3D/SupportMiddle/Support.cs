// Stand-in for the Smart 3D API (SupportMiddle.dll, Ingr.SP3D.Support.Middle): supports, their components,
// catalog rules and the base class of hanger symbols.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Ingr.SP3D.Common.Middle;

namespace Ingr.SP3D.Support.Middle
{
    public class Support : BusinessObject
    {
        private readonly Collection<BusinessObject> supportedObjects;

        public Support(params BusinessObject[] supportedObjects)
            => this.supportedObjects = new Collection<BusinessObject>(supportedObjects.ToList());

        public IEnumerable<Collection<BusinessObject>> GetAllSupportedObjectSets() => new[] { SupportHelper.Copy(supportedObjects) };

        internal Collection<BusinessObject> SupportedObjects => SupportHelper.Copy(supportedObjects);
    }

    public class SupportHelper
    {
        private readonly Support support;

        public SupportHelper(Support support) => this.support = support;

        public Collection<BusinessObject> SupportedObjects => support.SupportedObjects;

        internal static Collection<BusinessObject> Copy(IEnumerable<BusinessObject> objects) => new Collection<BusinessObject>(objects.ToList());
    }

    public interface IHgrRule
    {
        Array AttributeValue(BusinessObject businessObject);
    }

    public interface ICustomHgrBOMDescription
    {
        string BOMDescription(BusinessObject supportComponent);
    }

    public interface ICustomWeightCG
    {
        void EvaluateWeightCG(BusinessObject supportComponent);
    }

    /// <summary>Reads data through the catalog rules bound to a support.</summary>
    public class GenericHelper
    {
        /// <summary>The catalog's rules: rule name -> ProgID "Assembly,Namespace.Class" of an IHgrRule.</summary>
        public static Dictionary<string, string> CatalogRules { get; } = new Dictionary<string, string>();

        private readonly Support support;

        public GenericHelper(Support support) => this.support = support;

        public bool GetDataByRule(string ruleName, BusinessObject businessObject, out double value)
        {
            value = 0;
            if (!TryRule(ruleName, businessObject, out object result)) return false;
            value = Convert.ToDouble(result);
            return true;
        }

        public bool GetDataByRule(string ruleName, BusinessObject businessObject, out string value)
        {
            value = null;
            if (!TryRule(ruleName, businessObject, out object result)) return false;
            value = Convert.ToString(result);
            return true;
        }

        private static bool TryRule(string ruleName, BusinessObject businessObject, out object result)
        {
            result = null;
            if (!CatalogRules.TryGetValue(ruleName, out string progId)) return false;
            string[] parts = progId.Split(',');
            var rule = (IHgrRule)Activator.CreateInstance(Assembly.Load(parts[0]).GetType(parts[1], true));
            Array values = rule.AttributeValue(businessObject);
            if (values == null || values.Length == 0) return false;
            result = values.GetValue(0);
            return true;
        }
    }

    public class SupportComponent : BusinessObject
    {
        public double Weight { get; private set; }
        public Position CenterOfGravity { get; private set; }

        public void SetWeightAndCOG(double weight, double cogX, double cogY, double cogZ)
        {
            Weight = weight;
            CenterOfGravity = new Position(cogX, cogY, cogZ);
        }
    }

    /// <summary>
    /// Base of the hanger symbols. The host fills the input fields and values (SetInputValue), then Evaluate
    /// lets the symbol construct its outputs into its aspect fields.
    /// </summary>
    public abstract class HangerComponentSymbolDefinition
    {
        private readonly Dictionary<int, object> inputValues = new Dictionary<int, object>();

        public virtual IEnumerable<Input> AdditionalInputs => Enumerable.Empty<Input>();

        public ToDoListMessage ToDoListMessage { get; set; }

        public object Occurrence { get; private set; }

        public SP3DConnection OccurrenceConnection { get; private set; }

        protected abstract void ConstructOutputs();

        public double GetDoubleInputValue(int index) => Convert.ToDouble(inputValues[index]);

        public string GetStringInputValue(int index) => Convert.ToString(inputValues[index]);

        /// <summary>Host side: stores the value of input <paramref name="index"/> and fills the field declared for it.</summary>
        public void SetInputValue(int index, object value)
        {
            inputValues[index] = value;
            foreach (FieldInfo field in Fields())
            {
                var input = field.GetCustomAttributes(typeof(Input), true).Cast<Input>().FirstOrDefault();
                if (input != null && input.Index == index && field.FieldType.IsInstanceOfType(input))
                {
                    input.SetValue(value);
                    field.SetValue(this, input);
                }
            }
        }

        /// <summary>Host side: gives the symbol its occurrence and empty aspects and lets it construct the outputs.</summary>
        public void Evaluate(object occurrence, SP3DConnection connection)
        {
            Occurrence = occurrence;
            OccurrenceConnection = connection;
            foreach (FieldInfo field in Fields().Where(f => f.FieldType == typeof(AspectDefinition)))
                field.SetValue(this, new AspectDefinition());
            ConstructOutputs();
        }

        private IEnumerable<FieldInfo> Fields()
            => GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
    }
}

namespace Ingr.SP3D.Support.Middle.Geometry
{
    /// <summary>The symbols import this namespace and use none of its types; one type makes it exist.</summary>
    public class HgrGeometryHelper { }
}
