/*
 * Packs parameters into a JSON array of strings, each string being the pipe-separated text from
 * Parameter.ToString, and reads them back through Parameter.FromString. A null sequence gives an
 * empty string, and an empty string gives null, so null survives a round trip.
 */
using Dravarix.Dralavik.Constructor.SingleParts;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace DRALAVIK.TeklaStructures.Utilities
{
    public static class ParameterSerializer
    {
        public static string ToJson(this IEnumerable<IParameter> parameters)
        {
            if (parameters == null) { return string.Empty; }

            StringBuilder json = new StringBuilder();
            json.Append("[");

            var joined = false;
            foreach (var parameter in parameters)
            {
                if (joined) json.Append(",");
                // One parameter gives, for example, ["Width|1|2.5|0|10"], where 1 is the numeric
                // ParameterType.
                json.Append("\"" + Parameter.ToString(parameter) + "\"");
                joined = true;
            }
            json.Append("]");

            return json.ToString();
        }

        public static IEnumerable<IParameter> ToParameters(this string jsonStr)
        {
            if(string.IsNullOrEmpty(jsonStr)) { return null; }

            var list = new List<IParameter>();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The JSON must be an array of strings; each string is split on '|' into five fields.
            string[] values = serializer.Deserialize<string[]>(jsonStr);

            foreach(string obj in values)
            {
                list.Add(Parameter.FromString(obj));
            }

            return list;
        }
    }
}
