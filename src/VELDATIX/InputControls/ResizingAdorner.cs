namespace VELDATIX.InputControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// The adorner on the key selected in LayoutCreator: dragging its thumb changes the Width and
    /// Height of the Key that the adorned ContentPresenter holds.
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        private readonly Thumb _thumb = new Thumb { Width = 8, Height = 8, Cursor = Cursors.SizeNWSE };

        private readonly VisualCollection _visuals;

        public ResizingAdorner(ContentPresenter adornedElement)
            : base(adornedElement)
        {
            _visuals = new VisualCollection(this) { _thumb };
            _thumb.DragDelta += ThumbDragDelta;
        }

        private void ThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            Key key = ((ContentPresenter)AdornedElement).Content as Key;
            if (key == null)
                return;

            // A key never gets smaller than the thumb that resizes it.
            key.Width = Math.Max(key.Width + e.HorizontalChange, _thumb.Width);
            key.Height = Math.Max(key.Height + e.VerticalChange, _thumb.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The thumb sits on the bottom right corner of the key.
            _thumb.Arrange(new Rect(AdornedElement.RenderSize.Width - _thumb.Width / 2,
                AdornedElement.RenderSize.Height - _thumb.Height / 2, _thumb.Width, _thumb.Height));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }
    }
}
