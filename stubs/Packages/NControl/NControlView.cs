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

        // Called by a host that renders the view.
        public void Draw(ICanvas canvas, NGraphics.Rect rect)
        {
            DrawingFunction?.Invoke(canvas, rect);
        }

        // Nothing to redraw here: a rendering host calls Draw again when it renders.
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
