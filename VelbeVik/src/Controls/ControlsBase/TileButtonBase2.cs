/*
 * Base for tile controls. Each tile gets a title label and, when IsDrawable is true, an
 * SKCanvasView at child index 0 whose PaintSurface calls the virtual Draw. Property and pointer
 * state changes call MakeDirty, Invalidate or both. Invalidate makes the canvas redraw, creating
 * it first if it is missing. Pointer enter, exit, touch and release arrive through internal
 * methods that update IsHovered and IsPressed; subclasses react through OnHoverChanged, OnRelease
 * and Draw. LayoutChildren is sealed and stretches the canvas over the whole tile.
 */
using System;
using System.Runtime.CompilerServices;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;

// The Android head's renderer (004) reports touches through TriggerTouch and TriggerRelease.
[assembly: InternalsVisibleTo("VelbeVik.Android")]

namespace VelbeVik.Controls.ControlsBase
{
    public abstract class TileButtonBase2 : EmptyTileButton
    {
        protected ExtendedLabel TitleLabel;
        private SKCanvasView _canvasView;
        private bool _isHovered;
        private bool _isPressed;
        private string _translationKey;
        private bool _wasHoovered;
        private bool _wrapText;
        private Color _textColor;

        /// <summary>
        /// Every tile has a title label; drawable tiles also get their canvas beneath it.
        /// </summary>
        protected TileButtonBase2()
        {
            TitleLabel = new ExtendedLabel();
            Children.Add(TitleLabel);
            // IsDrawable is read here, during base construction and before any subclass
            // constructor body runs, so overrides must not depend on state set there.
            AddDrawableLayer();
            ChildRemoved += OnChildRemoved;
        }

        protected abstract bool IsDrawable { get; }

        public bool IsHovered
        {
            get { return _isHovered; }
            private set
            {
                _isHovered = value;
                // _wasHoovered records that hover has been set at least once; this class never
                // resets it.
                _wasHoovered = true;
            }
        }

        public bool IsPressed
        {
            get
            {
                return _isPressed;
            }
        }

        public virtual bool TrackPointerPress => true;

        /// <summary>
        ///     Gets/Sets the text displayed on the button
        /// </summary>
        public virtual string Text
        {
            get => TitleLabel.Text;
            set
            {
                TitleLabel.Text = value;
                MakeDirty();
                Invalidate();
            }
        }

        /// <summary>
        ///     Gets/sets the key that is used for translation. Must be set before IsTranslationEnabled will have any effect.
        /// </summary>
        public virtual string TranslationKey
        {
            get => _translationKey;
            set
            {
                _translationKey = value;
                // AutomationId takes the key only if it is still null, and is otherwise kept.
                AutomationId ??= value;
                // The key is localized only if IsTranslationEnabled is already true, so enable
                // translation before setting the key. Enabling it later does not re-translate.
                if (IsTranslationEnabled)
                {
                    Text = TranslationKey.Localize();
                }
            }
        }

        /// <summary>
        ///     Gets/sets whether the localized value that corresponds to the TranslationKey should be displayed instead of Text.
        /// </summary>
        public bool IsTranslationEnabled { get; set; }

        /// <summary>
        ///     The text display beyond size is set to multiline with double height. Default false.
        /// </summary>
        public bool WrapText
        {
            get => _wrapText;
            set
            {
                _wrapText = value;
                TitleLabel.LineBreakMode = value ? LineBreakMode.WordWrap : LineBreakMode.NoWrap;
            }
        }

        /// <summary>
        ///     Indicates whether the button should be include in interaction.
        /// </summary>
        public virtual bool IsEnabled
        {
            // The enabled state is stored on TitleLabel, so it still works when a subclass has
            // removed the label from Children.
            get => TitleLabel.IsEnabled;
            set
            {
                TitleLabel.IsEnabled = value;
                Invalidate();
            }
        }

        /// <summary>
        ///     Gets/Sets the color of the button's text
        /// </summary>
        public virtual Color TextColor
        {
            get => _textColor;
            set
            {
                // Unchanged colours are skipped. A change marks the tile dirty but does not
                // request a redraw.
                if (value != _textColor)
                {
                    _textColor = value;
                    TitleLabel.TextColor = value;
                    MakeDirty();
                }
            }
        }

        private void AddDrawableLayer()
        {
            if (!IsDrawable)
            {
                return;
            }

            _canvasView = new SKCanvasView {BackgroundColor = Color.Transparent};
            _canvasView.PaintSurface += Draw;
            // Index 0 places the canvas beneath the title and any later children.
            Children.Insert(0, _canvasView);
        }

        internal void ClearAllViews()
        {
            // Walks backwards so that removing a child does not shift children not yet visited.
            // The canvas is kept only for drawable tiles.
            for (var i = Children.Count; i > 0; i--)
            {
                var child = Children[i - 1];
                if (!IsDrawable || !(child is SKCanvasView))
                {
                    Children.Remove(child);
                }
            }
        }

        private void OnChildRemoved(object sender, ElementEventArgs e)
        {
            if (sender is SKCanvasView skView)
            {
                skView.PaintSurface -= Draw;
            }
        }

        protected virtual void OnRelease()
        {
        }

        internal void PointerEntered()
        {
            OnHoverChanged(true);
        }

        internal void PointerExited()
        {
            OnHoverChanged(false);
        }

        protected virtual void OnHoverChanged(bool isHover)
        {
            // Only a real change updates IsHovered and triggers a redraw.
            if (isHover != IsHovered)
            {
                IsHovered = isHover;
                Invalidate();
            }
        }

        internal void TriggerRelease()
        {
            _isPressed = false;
            MakeDirty();
            Invalidate();
            // OnRelease runs after the pressed state is cleared and a redraw has been requested.
            OnRelease();
        }

        internal void TriggerTouch()
        {
            _isPressed = true;
            Invalidate();
            MakeDirty();
        }

        protected sealed override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            if (_canvasView != null)
            {
                // The canvas is relaid only when its size differs from the tile by more than one
                // unit.
                if (Math.Abs(_canvasView.Width - width) > 1 || Math.Abs(_canvasView.Height - height) > 1)
                {
                    _canvasView.Layout(new Rectangle(0, 0, width, height));
                }
            }
        }

        public void Invalidate()
        {
            try
            {
                // Recreates the canvas for a drawable tile that lacks one, inserting it at index 0
                // beneath the other children.
                if (IsDrawable && _canvasView == null)
                {
                    _canvasView = new SKCanvasView {BackgroundColor = Color.Transparent};
                    _canvasView.PaintSurface += Draw;
                    Children.Insert(0, _canvasView);
                }
                _canvasView?.InvalidateSurface();
            }
            catch (OutOfMemoryException)
            {
                // An OutOfMemoryException forces a garbage collection and is swallowed, so that
                // redraw is skipped.
                GC.Collect();
            }
        }

        /// <summary>
        /// Does nothing by default; drawable subclasses override it to paint.
        /// </summary>
        public virtual void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
        }
    }
}
