// Stand-in for the NControl package: a ContentView with a drawing function and touch callbacks, and no renderer.
using System;
using System.Collections.Generic;
using NGraphics;
using Xamarin.Forms;

namespace NControl.Abstractions
{
    public class NControlView : ContentView
    {
        public Action<ICanvas, NGraphics.Rect> DrawingFunction { get; set; }

        // Nothing to redraw here: no renderer draws the view.
        public void Invalidate()
        {
        }

        public virtual bool TouchesBegan(IEnumerable<NGraphics.Point> points)
        {
            return false;
        }

        public virtual bool TouchesCancelled(IEnumerable<NGraphics.Point> points)
        {
            return false;
        }

        public virtual bool TouchesEnded(IEnumerable<NGraphics.Point> points)
        {
            return false;
        }
    }
}
