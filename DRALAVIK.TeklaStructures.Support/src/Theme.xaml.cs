/*
 * Code-behind for a resource dictionary with only an empty constructor.
 */
using System.Windows;

namespace DRALAVIK.TeklaStructures.Support
{
    public partial class Theme : ResourceDictionary
    {
        public Theme()
        {
        }
    }
}
