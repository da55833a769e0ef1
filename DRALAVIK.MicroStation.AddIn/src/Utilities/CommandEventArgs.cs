/*
 * Event argument carrying one arbitrary object, set in the constructor and exposed read-only as
 * Parameter.
 */
using System;

namespace DRALAVIK.MicroStation.AddIn.Utilities
{
  public class CommandEventArgs :EventArgs
   {
      private readonly object parameter;
      public CommandEventArgs(object parameter)
      {
            this.parameter=parameter;
      }
      public object Parameter
      {
            get { return parameter; }
      }
   }
} 
