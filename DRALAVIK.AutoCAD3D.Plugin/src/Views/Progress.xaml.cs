/*
 * Acts as a progress window and as its own binding source for a title, a text, a range and a
 * current value. Each setter stores what it is given and raises PropertyChanged with a cached
 * event-args instance, so the bound controls refresh. Value is not clamped to the range, and old
 * and new values are not compared, so every assignment notifies.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DRALAVIK.AutoCAD3D.Plugin.Views
{
    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class Progress : Window, INotifyPropertyChanged
    {
        private string title = String.Empty;
        private string text = String.Empty;
        /// <summary>
        /// The display starts at the bottom of a range from 1 to 1000.
        /// </summary>
        private int minimum = 1;
        private int maximum = 1000;
        private int val = 1;

        /// <summary>
        /// These instances are shared so that setters do not allocate. Each name must match its
        /// property name exactly, or bindings will not update.
        /// </summary>
        static PropertyChangedEventArgs evTitleChanged = new PropertyChangedEventArgs("Title");
        static PropertyChangedEventArgs evTextChanged = new PropertyChangedEventArgs("Text");
        static PropertyChangedEventArgs evMinimumChanged = new PropertyChangedEventArgs("Minimum");
        static PropertyChangedEventArgs evMaximumChanged = new PropertyChangedEventArgs("Maximum");
        static PropertyChangedEventArgs evValueChanged = new PropertyChangedEventArgs("Value");

        public event PropertyChangedEventHandler PropertyChanged;

        public Progress ()
        {
           
            InitializeComponent();
            // Binding paths in the XAML resolve against this window's own properties.
            this.DataContext = this;
        }

        // GUI
        public String Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                PropertyChanged?.Invoke(this, evTitleChanged);
            }
        }

        public String Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                PropertyChanged?.Invoke(this, evTextChanged);
            }
        }
        
        public int Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                minimum = value;
                PropertyChanged?.Invoke(this, evMinimumChanged);
            }
        }

        public int Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
                PropertyChanged?.Invoke(this, evMaximumChanged);
            }
        }

        public int Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
                // An update is raised even when the value is unchanged, so a loop that sets Value
                // on every step triggers one refresh per call.
                PropertyChanged?.Invoke(this, evValueChanged);
            }
        }
    }
}
