/*
 * Tekla plugin that rebuilds a support from an XML file chosen by the stored identifier. The
 * constructor loads the support, and if that fails it shows a prompt and leaves Support null.
 * DefineInput only warns and returns null. Run checks profiles, then builds through SupportBuilder
 * while a handler collects errors and selected warnings into a static list. The list is then shown
 * in one message box and reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DRALAVIK.TeklaStructures.Painter;
using DRALAVIK.TeklaStructures.Utilities;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Plugins;

namespace DRALAVIK.TeklaStructures.Support
{
    public class PluginData
    {
        /// <summary>
        /// Tekla stores and restores this field as the plugin attribute "Identifier".
        /// </summary>
        [StructuresField("Identifier")]
        public string identifier = string.Empty;
    }

    [Plugin("DRALAVIK_SUPPORT")]
    [PluginUserInterface("DRALAVIK.TeklaStructures.Support.PluginWindow")]
    public class Plugin : PluginBase
    {
        private readonly PluginData data;
        private ISupport Support { get; set; }

        public Plugin(PluginData data)
        {
            this.data = data;
            try
            {
                var filename = Utils.DralavikSupportXmlFile(data.identifier);
                // If loading throws, Support keeps its null default, and Run then shows the "no
                // support" prompt.
                Support = SupportXmlSerializer.XmlToSupport(filename);
            }
            catch (Exception e)
            {
                Operation.DisplayPrompt("invalid XML attribute: " + e.Message);
            }
        }

        public override List<InputDefinition> DefineInput()
        {
            System.Windows.MessageBox.Show(Translator.Instance.Translate("albl_DRALAVIK_supports_cannot_be_inserted_manually"), Translator.Instance.Translate("albl_DRALAVIK_Support"), MessageBoxButton.OK, MessageBoxImage.Warning);
            return null;
        }

        /// <summary>
        /// Add SupportBuilder Log messages to list LogMessages;
        /// </summary>
        public void AddSupportBuilderLogToList(string msg)
        {
            if (msg != null && msg != "")
            {
                if (LogMessages == null)
                {
                    LogMessages = new List<string>();
                }
                // Every error is kept. A warning is kept only when its lower-cased text has no
                // "nut" anywhere, so "SupportBuilder (Warning) Nut missing" is dropped.
                if (msg.StartsWith("SupportBuilder (Error)") ||
                    (msg.StartsWith("SupportBuilder (Warning)") && !msg.ToLower().Contains("nut")))
                {
                    LogMessages.Add(msg);
                }
            }
            return;
        }
        /// <summary>
        /// Static, so it is shared by every Plugin instance. It is created on the first kept
        /// message.
        /// </summary>
        private static List<string> LogMessages;

        public override bool Run(List<InputDefinition> Input)
        {
            try
            {
                this.TestProfilesAndRestart("DRALAVIK Support Plugin");
                if (Support != null)
                {
                    var sb = new SupportBuilder(Support) { AdjustPipeToOrigin = true };
                    sb.Log += AddSupportBuilderLogToList;
                    sb.Build();
                    // Removes the handler once Build returns, so this instance no longer receives
                    // SupportBuilder log messages.
                    sb.Log -= AddSupportBuilderLogToList;

                    if (LogMessages?.Count > 0)
                    {
                        System.Windows.MessageBox.Show(string.Join(Environment.NewLine, LogMessages), "DRALAVIK.TeklaStructures.Support.Plugin.Run", MessageBoxButton.OK, MessageBoxImage.Error);
                        LogMessages.Clear();
                        // Set back to null so the next run starts a fresh list through the null
                        // check above.
                        LogMessages = null;
                    }

                    return true;
                }
                else
                {
                    Operation.DisplayPrompt(Translator.Instance.Translate("albl_No_support_specified"));
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.ToString(), e.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Reached when no support was loaded or when any step above threw.
            return false;
        }
    }
}
