using System;
using System.Collections.Generic;

namespace DRALAVIK.Support.Classes
{
    /// <summary>
    /// One dimension-text rule of Support.PostFix: part-number pattern, dimension-text pattern and
    /// the map from parameter name to (regex group, Part property name).
    /// </summary>
    [Serializable]
    public class PartPropertyModification
    {
        public PartPropertyModification(string partNoPattern, string dimTextPattern, Dictionary<string, KeyValuePair<int, string>> parmsAndProps)
        {
            PartNoSerachPattern = partNoPattern;
            DimTextSerachPattern = dimTextPattern;
            ParmsAndProps = parmsAndProps;
        }

        public string PartNoSerachPattern { get; }
        public string DimTextSerachPattern { get; }
        public Dictionary<string, KeyValuePair<int, string>> ParmsAndProps { get; }
    }

    /// <summary>
    /// A part parameter was given a value of another type than declared.
    /// </summary>
    public class EParamDefinition : Exception
    {
        public EParamDefinition(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The part data the support's own rules read.
    /// </summary>
    public interface IPartInternal
    {
        string PartNo { get; }
        string Dimension { get; }
        double E_Dim { get; }
    }
}
