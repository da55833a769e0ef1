/*
 * Backs a progress window whose XAML binds to its own properties. The constructor makes the window
 * its own DataContext. Each setter stores the value and raises PropertyChanged with a cached
 * argument naming that property, so the bound text and bar refresh whenever a caller assigns
 * Title, Text, Minimum, Maximum or Value.
 */
using System.ComponentModel;

namespace DRALAVIK.CAD.Plugin.Views
{
    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class Progress : System.Windows.Window, INotifyPropertyChanged
    {
        #region private static fields
        /// <summary>
        /// One argument object per property is shared by all instances, so no allocation happens on
        /// each update; the names must match the property names for the bindings to refresh.
        /// </summary>
        static PropertyChangedEventArgs evTitleChanged = new PropertyChangedEventArgs("Title");
        static PropertyChangedEventArgs evTextChanged = new PropertyChangedEventArgs("Text");
        static PropertyChangedEventArgs evMinimumChanged = new PropertyChangedEventArgs("Minimum");
        static PropertyChangedEventArgs evMaximumChanged = new PropertyChangedEventArgs("Maximum");
        static PropertyChangedEventArgs evValueChanged = new PropertyChangedEventArgs("Value");
        #endregion
        #region internal fields
        string title = string.Empty;
        string text = string.Empty;
        /// <summary>
        /// The defaults give a range of 1 to 1000, with the bar at its start.
        /// </summary>
        int minimum = 1;
        int maximum = 1000;
        int val = 1;
        #endregion
        #region ctor
        public Progress()
        {
            InitializeComponent();
            // Set after InitializeComponent so the bindings declared in XAML resolve against this
            // instance.
            DataContext = this;
        }
        #endregion

        #region PropertyChangedEventHandler
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, evTitleChanged);
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, evTextChanged);
            }
        }

        public int Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, evMinimumChanged);
            }
        }

        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, evMaximumChanged);
            }
        }

        public int Value
        {
            get { return this.val; }
            set
            {
                // No clamping to Minimum..Maximum happens here, and the event fires even when the
                // value is unchanged.
                this.val = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, evValueChanged);
            }
        }
    }
}
