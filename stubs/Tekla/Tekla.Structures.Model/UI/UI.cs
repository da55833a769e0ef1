// Stand-in for the Tekla Structures Open API (assembly Tekla.Structures.Model): only the members this repo calls.
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model.UI
{
    /// <summary>Lets the user pick in the model views. The stand-in has no views and no pointing device,
    /// so every pick ends as an interrupted one, as when the user cancels.</summary>
    public class Picker
    {
        public Point PickPoint(string prompt)
        {
            Operations.Operation.DisplayPrompt(prompt);
            throw new ApplicationException("User interrupt");
        }
    }

    public class View
    {
    }

    public class ModelViewEnumerator
    {
        private readonly List<View> views;
        private int index = -1;

        internal ModelViewEnumerator(List<View> views) { this.views = views; }

        public View Current => index >= 0 && index < views.Count ? views[index] : null;

        public bool MoveNext() => ++index < views.Count;
    }

    /// <summary>The open model views; the stand-in shows none.</summary>
    public static class ViewHandler
    {
        internal static readonly List<View> VisibleViews = new List<View>();

        public static ModelViewEnumerator GetVisibleViews() => new ModelViewEnumerator(VisibleViews);

        public static bool RedrawView(View view) => VisibleViews.Contains(view);
    }
}
