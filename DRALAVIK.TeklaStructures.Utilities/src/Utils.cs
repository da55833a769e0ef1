using System.Xml.Serialization;
using System.IO;
using System;

namespace DRALAVIK.TeklaStructures.Utilities
{
    public static class Utils
    {
        /// <summary>
        ///     Returns true if Exression is a numeric value, otherwise returns false
        ///
        ///     Exact copy of the C# IsNumeric method for the VB6 or VBA.
        /// </summary>
        /// <param name="Expression">The expression to be evaluated</param>
        /// <returns>
        ///     Returns true if Exression is a numeric value, otherwise returns false
        /// </returns>
        public static bool IsNumeric(object Expression)
        {
            // null and DateTime are never numeric.
            if (Expression == null || Expression is DateTime)
                return false;

            // bool counts as numeric. Other numeric types such as byte or uint fall through to
            // parsing their ToString text.
            if (Expression is short || Expression is int || Expression is long || Expression is decimal
                || Expression is float || Expression is double || Expression is bool)
                return true;

            try
            {
                // double.TryParse uses the current culture, so whether "1,5" is accepted depends
                // on the user's locale.
                if (Expression is string)
                    return double.TryParse(Expression as string, out double value);
                else
                    return double.TryParse(Expression.ToString(), out double val);
            }
            catch
            {
                // just dismiss errors but return false
            }
            return false;
        }

        /// <summary>
        /// A single Model connection is shared by all folder helpers and is created when the class
        /// is first used.
        /// </summary>
        private static Tekla.Structures.Model.Model Model { get; set; } = new Tekla.Structures.Model.Model();

        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// Each call reads the current model path and creates the DRALAVIK folder there if it is
        /// missing.
        /// </summary>
        public static DirectoryInfo DralavikFolder()
        {
            var lm = Model.GetInfo();
            var dralavikFolder = new DirectoryInfo(Path.Combine(lm.ModelPath, "DRALAVIK"));
            if (!dralavikFolder.Exists)
                dralavikFolder.Create();
            return dralavikFolder;
        }

        public static DirectoryInfo DralavikSupportFolder()
        {
            var lm = Model.GetInfo();
            var dralavikFolder = new DirectoryInfo(Path.Combine(lm.ModelPath, "DRALAVIK", "supports"));
            if (!dralavikFolder.Exists)
                dralavikFolder.Create();
            return dralavikFolder;
        }

        /// <summary>
        /// Only the path is built. The supports folder is created, but the file is not, e.g.
        /// identifier "H1" gives …\DRALAVIK\supports\H1.xml.
        /// </summary>
        public static FileInfo DralavikSupportXmlFile(string identifier)
        {
            return new FileInfo(Path.Combine(Utils.DralavikSupportFolder().FullName, $"{identifier}.xml"));
        }
    }
}
