/*
 * Stacks visible children from top to bottom at full width and animates the stack when a child
 * asks to resize. Children implementing IResizable are subscribed as they are added and
 * unsubscribed when removed. Their OnResize requests run through HandleResize, which animates the
 * later siblings and then marks the layout dirty so LayoutChildren restacks everything. The
 * stacked total becomes HeightRequest, which OnMeasure reports back as the layout's height.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Base
{
    public class BasicDynamicLayout : AbsoluteLayout
    {
        public bool _isDirty = false;
        private double _previousHeight;
        private double _previousWidth;

        public BasicDynamicLayout()
        {
            BackgroundColor = Colors.GrayLight;
            ChildRemoved += OnChildRemoved;
            ChildAdded += OnChildAdded;
        }

        private void OnChildAdded(object sender, ElementEventArgs elementEventArgs)
        {
            IResizable resizable = elementEventArgs.Element as IResizable;
            if (resizable != null)
            {
                resizable.OnResize += HandleResize;
            }
        }

        /// <summary>
        /// Siblings from the sender's index to the end are moved to consecutive positions starting
        /// at the sender's current Y, each at its measured height, while the request's own task
        /// runs alongside them. For example, a sender at Y 100 measuring 50 puts the next child at
        /// Y 150. When the sender is last, only its own task runs.
        /// </summary>
        private async void HandleResize(object sender, ResizeRequest resizeRequest)
        {
            if (!(sender is View resizableElement)) return;
            int elementPosition = Children.IndexOf(resizableElement);
            List<Task> resizeTasks = new List<Task>();
            int lastIndex = Children.Count - 1;
            if (elementPosition < lastIndex)
            {
                var y = resizableElement.Y;
                for (int i = elementPosition; i <= lastIndex; i++)
                {
                    View child = Children[i];
                    var size = child.Measure(Width, Height);
                    if (i >= elementPosition)
                    {
                        resizeTasks.Add(LayoutHelper.LayoutTo(child, new Rectangle(0, y, Width, size.Request.Height), resizeRequest.AnimationLength, Easing.SinOut));
                    }
                    
                    y += size.Request.Height;
                }
            }
            resizeTasks.Add(resizeRequest.CreateResizeTaskFunc.Invoke());
            await Task.WhenAll(resizeTasks);
            MakeDirty();
            InvalidateLayout();
        }

        private void OnChildRemoved(object sender, ElementEventArgs elementEventArgs)
        {
            IResizable resizable = elementEventArgs.Element as IResizable;
            if (resizable != null)
            {
                resizable.OnResize -= HandleResize;
            }
        }

        /// <summary>
        /// Height comes from the HeightRequest set by the last layout pass, not from the
        /// constraint.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(widthConstraint, HeightRequest));
        }

        public void MakeDirty()
        {
            _isDirty = true;
        }

        /// <summary>
        /// Child measure changes do not trigger a relayout; only a size change or MakeDirty does.
        /// </summary>
        protected sealed override void OnChildMeasureInvalidated() { }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Skips the pass when the size is unchanged and nothing has called MakeDirty since the
            // last pass.
            if (width != _previousWidth || height != _previousHeight || _isDirty)
            {
                _previousWidth = width; _previousHeight = height; _isDirty = false;
                double yPos = 0;
                double elementHeight = 0;
                foreach (View child in Children)
                {
                    if (child.IsVisible)
                    {
                        var resizableChild = child as IDynamicMeasure;
                        if (resizableChild != null)
                        {
                            var newSize = resizableChild.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
                            // An infinite measured height falls back to the fixed button size.
                            if (newSize.Height == double.PositiveInfinity)
                            {
                                elementHeight = AppConstants.ButtonSize;
                            }
                            else
                            {
                                elementHeight = newSize.Height;
                            }                            
                        }

                        child.Layout(new Rectangle(0, yPos, width, elementHeight));
                        yPos += elementHeight;                        
                    }
                }
                HeightRequest = yPos;
            }
        }
    }
}
