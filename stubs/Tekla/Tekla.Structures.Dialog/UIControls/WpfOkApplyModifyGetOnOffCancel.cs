// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Dialog): only the members this repo calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Tekla.Structures.Dialog.UIControls
{
    /// <summary>The standard button row of a plug-in dialog.</summary>
    public class WpfOkApplyModifyGetOnOffCancel : UserControl
    {
        public event EventHandler OkClicked, ApplyClicked, ModifyClicked, GetClicked, OnOffClicked, CancelClicked;

        public WpfOkApplyModifyGetOnOffCancel()
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            row.Children.Add(MakeButton("OK", () => OkClicked));
            row.Children.Add(MakeButton("Apply", () => ApplyClicked));
            row.Children.Add(MakeButton("Modify", () => ModifyClicked));
            row.Children.Add(MakeButton("Get", () => GetClicked));
            row.Children.Add(MakeButton("On/Off", () => OnOffClicked));
            row.Children.Add(MakeButton("Cancel", () => CancelClicked));
            Content = row;
        }

        private Button MakeButton(string text, Func<EventHandler> handler)
        {
            var button = new Button { Content = text, MinWidth = 70, Margin = new Thickness(2) };
            button.Click += (s, e) => handler()?.Invoke(this, EventArgs.Empty);
            return button;
        }
    }
}
