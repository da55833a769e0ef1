/*
 * Carries one arbitrary object as an event payload; it is set once at construction and is
 * read-only afterwards.
 */
using System;

namespace DRALAVIK.AutoCAD3D.Plugin.Utilities
{
    public class CommandEventArgs : EventArgs
    {
        private readonly object parameter;

        public CommandEventArgs(object parameter)
        {
            this.parameter = parameter;
        }

        public object Parameter
        {
            get
            {
                return parameter;
            }
        }
    }
}
