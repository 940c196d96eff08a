/*
 * Wraps one child view and turns pinch gestures into scaling and panning of it. The constructor
 * attaches a pinch recognizer that feeds OnPinchUpdated. That handler reads the child's scale when
 * a pinch starts, adds to it while the pinch runs, and saves the resulting translation when it
 * ends. Scale and offsets persist in fields, so the next pinch continues from where the last one
 * left the content.
 */
using System;
using Xamarin.Forms;

namespace BralaVex
{
    /// <summary>
    /// Scales its Content with a pinch, from 1 up to MaxScale, keeping the pinch origin under the
    /// fingers; the scale stays when the pinch ends.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        const double MaxScale = 4;
        double currentScale = 1;
        double startScale = 1;
        double xOffset = 0;
        double yOffset = 0;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                // With the anchor at the top-left corner, scaling grows the content right and
                // down, and the translation computed below is what keeps the pinch origin in
                // place.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // Each update's e.Scale is scaled by the scale at the start of the pinch. For
                // example, a startScale of 2 and an e.Scale of 1.1 add 0.2, and the clamp on the
                // next line keeps the result within 1 to 4.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Min(Math.Max(1, currentScale), MaxScale);

                // The origin in the content's own units, before this step's scale.
                double renderedX = Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Keeps the translation between 0 and -(scale - 1) times the size, so no empty gap
                // shows at an edge. At scale 2 and a width of 300, for example, TranslationX stays
                // within -300 to 0.
                Content.TranslationX = Math.Min(0, Math.Max(targetX, -Content.Width * (currentScale - 1)));
                Content.TranslationY = Math.Min(0, Math.Max(targetY, -Content.Height * (currentScale - 1)));
                Content.Scale = currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                // Offsets are saved only when a pinch completes. The next pinch measures its
                // origin from them.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }
}
