/*
 * Presents a Tekla Structures plugin dialog for a support and keeps its values in a view model.
 * Each view model property is tied to a stored plugin attribute by its StructuresDialog name. The
 * window makes the view model its binding source and listens for attributes loaded from the model.
 * Its buttons hand Apply, Get, Modify and selection toggling to the base dialog, and OK applies
 * before closing. Setting the Identifier attribute makes the view model load the support
 * description from XML, either from an embedded resource or from a file found by identifier. It
 * then rebuilds one PartControl per part and notifies bindings of Support and Parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using DRALAVIK.TeklaStructures.Utilities;
using DRALAVIK.Support.Interface;
using Tekla.Structures;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Model.Operations;
using TD = Tekla.Structures.Datatype;

namespace DRALAVIK.TeklaStructures.Support
{
    public partial class PluginWindow : PluginWindowBase
    {
        /// <summary>
        /// Public so code holding the window can reach the same view model instance the bindings
        /// use; the constructor assigns it.
        /// </summary>
        public PluginWindowViewModel dataModel;
        public PluginWindow(PluginWindowViewModel DataModel)
        {
            // Builds the controls declared in the XAML part of this partial class before anything
            // else touches them.
            this.InitializeComponent();
            dataModel = DataModel;
            // Every binding in the window resolves against this view model, so its change
            // notifications refresh the controls.
            DataContext = dataModel;
            // Subscribed here so the identifier check runs each time attributes arrive from the
            // model.
            this.AttributesLoadedFromModel += PluginWindow_AttributesLoadedFromModel;
        }

        /// <summary>
        /// A dialog with no identifier cannot show a support, so it closes as soon as attributes
        /// are loaded.
        /// </summary>
        private void PluginWindow_AttributesLoadedFromModel(object? sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(dataModel.Identifier))
            {
                Close();
            }
        }

        /// <summary>
        /// Unlike OK, Apply leaves the window open after handing the values to the base dialog.
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_ApplyClicked(object? sender, EventArgs? e)
        {
            this.Apply();
        }

        /// <summary>
        /// Cancel closes without calling Apply or Modify.
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_CancelClicked(object? sender, EventArgs? e)
        {
            Close();
        }

        private void WPFOkApplyModifyGetOnOffCancel_GetClicked(object? sender, EventArgs? e)
        {
            this.Get();
        }

        /// <summary>
        /// Like Get, this handler only forwards to the base dialog and adds no checks of its own.
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_ModifyClicked(object? sender, EventArgs? e)
        {
            this.Modify();
        }

        /// <summary>
        /// Apply runs before Close so the values are stored before the window goes away.
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_OkClicked(object? sender, EventArgs? e)
        {
            this.Apply();
            Close();
        }

        /// <summary>
        /// ToggleSelection comes from the base dialog; this handler adds nothing to it.
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_OnOffClicked(object? sender, EventArgs? e)
        {
            this.ToggleSelection();
        }
    }

    /// <summary>
    /// Each StructuresDialog name must match the attribute name stored with the plugin. Identifier
    /// is the only one the plugin reads back.
    /// </summary>
    public class PluginWindowViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// The event is copied to a local first, so a handler removed by another thread between the
        /// null check and the call cannot cause a null reference. With no subscribers, nothing
        /// happens.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler? handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// String fields start as empty strings rather than null, so bindings and string checks
        /// such as the identifier test see a value before any attributes load.
        /// </summary>
        private string hangerMarkNo = string.Empty;
        [StructuresDialog("HangerMarkNumber", typeof(TD.String))]
        public string HangerMarkNo
        {
            get { return hangerMarkNo; }
            set
            {
                // The value is stored before the notification is raised, so bound controls read
                // the new value when they react; every setter in this class keeps that order.
                hangerMarkNo = value;
                // The notification is raised even when the new value equals the old one.
                OnPropertyChanged("HangerMarkNo");
            }
        }
        private string creator = string.Empty;
        [StructuresDialog("Creator", typeof(TD.String))]
        public string Creator
        {
            get { return creator; }
            set
            {
                creator = value;
                OnPropertyChanged("Creator");
            }
        }
        private string creatorVersion = string.Empty;
        [StructuresDialog("CreatorVersion", typeof(TD.String))]
        public string CreatorVersion
        {
            get { return creatorVersion; }
            set
            {
                creatorVersion = value;
                OnPropertyChanged("CreatorVersion");
            }
        }
        private string createDate = string.Empty;
        [StructuresDialog("CreateDate", typeof(TD.String))]
        public string CreateDate
        {
            get { return createDate; }
            set
            {
                createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// Numeric fields stay at zero until attributes load. The TD type in each attribute sets
        /// how the value is stored: Double for the double properties and Integer for the int ones.
        /// </summary>
        private double pipeDiameter;
        [StructuresDialog("PipeDiameter", typeof(TD.Double))]
        public double PipeDiameter
        {
            get { return pipeDiameter; }
            set
            {
                pipeDiameter = value;
                OnPropertyChanged("PipeDiameter");
            }
        }
        private int insulation;
        [StructuresDialog("Insulation", typeof(TD.Integer))]
        public int Insulation
        {
            get { return insulation; }
            set
            {
                insulation = value;
                OnPropertyChanged("Insulation");
            }
        }
        /// <summary>
        /// The field keeps its own spelling, but the stored attribute is "Temperature".
        /// </summary>
        private int temperatur;
        [StructuresDialog("Temperature", typeof(TD.Integer))]
        public int Temperature
        {
            get { return temperatur; }
            set
            {
                temperatur = value;
                OnPropertyChanged("Temperature");
            }
        }

        private double workingRange;
        [StructuresDialog("WorkingRange", typeof(TD.Double))]
        public double WorkingRange
        {
            get { return workingRange; }
            set
            {
                workingRange = value;
                OnPropertyChanged("WorkingRange");
            }
        }
        private int forceDeviation;
        [StructuresDialog("ForceDeviation", typeof(TD.Integer))]
        public int ForceDeviation
        {
            get { return forceDeviation; }
            set
            {
                forceDeviation = value;
                OnPropertyChanged("ForceDeviation");
            }
        }
        private double presetPosition;
        [StructuresDialog("PresetPosition", typeof(TD.Double))]
        public double PresetPosition
        {
            get { return presetPosition; }
            set
            {
                presetPosition = value;
                OnPropertyChanged("PresetPosition");
            }
        }
        /// <summary>
        /// Load1 to Load5 and Move1 to Move3 follow the same pattern. Each is a plain Double
        /// attribute with no range check, so zero or negative values pass through unchanged.
        /// </summary>
        private double load1;
        [StructuresDialog("Load1", typeof(TD.Double))]
        public double Load1
        {
            get { return load1; }
            set
            {
                load1 = value;
                OnPropertyChanged("Load1");
            }
        }
        private double load2;
        [StructuresDialog("Load2", typeof(TD.Double))]
        public double Load2
        {
            get { return load2; }
            set
            {
                load2 = value;
                OnPropertyChanged("Load2");
            }
        }
        private double load3;
        [StructuresDialog("Load3", typeof(TD.Double))]
        public double Load3
        {
            get { return load3; }
            set
            {
                load3 = value;
                OnPropertyChanged("Load3");
            }
        }
        private double load4;
        [StructuresDialog("Load4", typeof(TD.Double))]
        public double Load4
        {
            get { return load4; }
            set
            {
                load4 = value;
                OnPropertyChanged("Load4");
            }
        }
        private double load5;
        [StructuresDialog("Load5", typeof(TD.Double))]
        public double Load5
        {
            get { return load5; }
            set
            {
                load5 = value;
                OnPropertyChanged("Load5");
            }
        }
        private double move1;
        [StructuresDialog("Move1", typeof(TD.Double))]
        public double Move1
        {
            get { return move1; }
            set
            {
                move1 = value;
                OnPropertyChanged("Move1");
            }
        }
        private double move2;
        [StructuresDialog("Move2", typeof(TD.Double))]
        public double Move2
        {
            get { return move2; }
            set
            {
                move2 = value;
                OnPropertyChanged("Move2");
            }
        }
        private double move3;
        [StructuresDialog("Move3", typeof(TD.Double))]
        public double Move3
        {
            get { return move3; }
            set
            {
                move3 = value;
                OnPropertyChanged("Move3");
            }
        }

        /// <summary>
        /// Setting this reloads Support and Parts from the XML that belongs to the new identifier.
        /// </summary>
        private string identifier = string.Empty;
        [StructuresDialog("Identifier", typeof(TD.String))]
        public string Identifier
        {
            get { return identifier; }
            set
            {
                // The field is set before any loading, so Identifier holds the new value even when
                // the load below fails.
                identifier = value;
                OnPropertyChanged("Identifier");
                // Any exception from the loading steps is caught below rather than passed on to
                // the code that set Identifier.
                try
                {
                    // This fixed identifier reads the support from an embedded resource instead of
                    // a file.
                    if (identifier.Equals("DESIGN-DATA-IDENTIFIER"))
                    {
                        // The resource is looked up in the assembly that contains this code.
                        var myAssembly = Assembly.GetExecutingAssembly();
                        // Single throws when no resource name, or more than one, ends with this
                        // suffix. The catch below handles it.
                        var resourceName = myAssembly.GetManifestResourceNames().Single(str => str.EndsWith("design-time-support-data.xml"));
                        // Single above guarantees a matching name exists, and the using blocks
                        // dispose the reader and the stream once the text has been read.
                        using (var stream = myAssembly.GetManifestResourceStream(resourceName))
                        using (var reader = new StreamReader(stream))
                        {
                            var result = reader.ReadToEnd();
                            // Here the whole XML text is passed to XmlToSupport, while the other
                            // branch passes a file path from Utils.
                            Support = SupportXmlSerializer.XmlToSupport(result);
                        }
                    }
                    else
                    {
                        // If parsing throws here, Support keeps its previous value.
                        var filename = Utils.DralavikSupportXmlFile(identifier);
                        Support = SupportXmlSerializer.XmlToSupport(filename);
                    }

                    // One PartControl per part, in PartList order. Parts becomes null when Support
                    // is null.
                    Parts = Support?.PartList.Select(p => new PartControl(p)).ToList();
                }
                catch (Exception e)
                {
                    // Errors only show a prompt, so Support and Parts may still hold data from the
                    // previous identifier.
                    Operation.DisplayPrompt("invalid XML on identifier {" + identifier + "}: " + e.Message);
                }
                // Raised outside the try so bindings refresh whether or not loading succeeded.
                OnPropertyChanged("Support");
                OnPropertyChanged("Parts");
            }
        }

        /// <summary>
        /// Only the Identifier setter assigns Support and Parts, so they change only when an
        /// identifier is set. They stay null until one has been loaded.
        /// </summary>
        public ISupport? Support { get; private set; }
        /// <summary>
        /// Each PartControl wraps one part from Support.PartList. Every successful load builds a
        /// new list instance rather than updating this one in place.
        /// </summary>
        public List<PartControl>? Parts { get; private set; }
    }
}
