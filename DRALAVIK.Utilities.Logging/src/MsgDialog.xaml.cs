/*
 * A WPF window shows error text in textBox and offers three buttons: copy that text to the
 * clipboard, close the window, or open a mailto link with the text as its body. If starting the
 * mail link throws, the email button is disabled and a message tells the user to copy and mail the
 * text by hand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace DRALAVIK.Utilities.Logging
{

    public partial class MsgDialog : Window
    {
        public MsgDialog()
        {
            InitializeComponent();
        }

        void BtnCoppyClpBrd_Click(object sender, RoutedEventArgs e)
        {
            // Copy only copies the current selection, so selecting everything first copies the
            // whole text.
            textBox.SelectAll();
            textBox.Copy();
        }

        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void BtnCreateEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string to = "plugin-support@vendor.example";
                string subject = "Plugin error";
                string body = textBox.Text;

                to = System.Uri.EscapeUriString(to);
                subject = System.Uri.EscapeUriString(subject);
                // EscapeDataString also encodes reserved characters such as & and ?, so error text
                // holding them stays inside the body parameter.
                body = System.Uri.EscapeDataString(body);

                // Any exception from starting the link falls to the catch below.
                Process.Start("mailto:" + to + "?subject=" + subject + "&body=" + body);
            }
            catch
            {
                (sender as Button).IsEnabled = false;
                MessageBox.Show("Error ocured: Please use \"Copy error message to clipboard\" button, create a new e-mail manually and paste the copied error meassge");
            }
        }
    }
}
