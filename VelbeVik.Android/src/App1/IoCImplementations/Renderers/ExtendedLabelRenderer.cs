/*
 * Renders an extended label on Android by restyling the native text view whenever the element is
 * attached or any of its properties change. FixText picks one of six asset typefaces by weight and
 * a Chinese flag, applies size, line spacing, a wrap or ellipsis mode with matching hyphenation,
 * then rewrites soft hyphens in the text. OnLayout caps the line count for multi-row truncation
 * from the laid-out height. The static fonts load from the current activity's assets on first use,
 * so that activity must already be set.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Other;
using FontStyle = VelbeVik.Utilities.FontStyle;
using Xamarin.Forms.Platform.Android;
using Typeface = Android.Graphics.Typeface;
using Xamarin.Forms;
using Plugin.CurrentActivity;

namespace App1.IoCImplementations.Renderers
{
	public class ExtendedLabelRenderer : LabelRenderer
	{
		/// <summary>
		/// Static initialisers run in textual order, so _context is assigned before the typeface
		/// fields read its Assets.
		/// </summary>
		private static readonly Activity _context = CrossCurrentActivity.Current.Activity;

		public static readonly Typeface Face = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Rg.ttf");

		public static readonly Typeface FaceBold = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Bd.ttf");

		public static readonly Typeface FaceLight = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_Lt.ttf");

		public static readonly Typeface FaceCn = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_ACNSG_Rg.ttf");

		public static readonly Typeface FaceBoldCn = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_ACNSG_Bd.ttf");

		public static readonly Typeface FaceLightCn = Typeface.CreateFromAsset(_context.Assets, "ABBvoice_ACNSG_Lt.ttf");

		private ExtendedLabel _label;

		public ExtendedLabelRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			// On detach NewElement is null, and FixText then returns without doing anything.
			_label = (ExtendedLabel)e.NewElement;
			FixText();
		}

		private void FixText()
		{
			if (Control == null || _label == null)
			{
				return;
			}

			FontStyle fontStyle = null;
			
			// Any exception while styling is swallowed, and the text rewrite below still runs.
			try
			{
				if (_label.FontStyle != null)
				{
					fontStyle = _label.FontStyle();
					switch (fontStyle.Weight)
					{
						case FontStyle.FontWeight.Default:
							Control.Typeface = _label.IsChinese ? FaceCn : Face;
							break;
						case FontStyle.FontWeight.Bold:
							Control.Typeface = _label.IsChinese ? FaceBoldCn : FaceBold;
							break;
						case FontStyle.FontWeight.Light:
							Control.Typeface = _label.IsChinese ? FaceLightCn : FaceLight;
							break;
					}

					Control.TextSize = fontStyle.Size;
					// The multiplier is Interline divided by Size; for example, interline 20 at
					// size 16 gives 1.25. The float casts force real division.
					Control.SetLineSpacing(0, (float) fontStyle.Interline / (float) fontStyle.Size);
				}
				else
				{
					var typeface = _label.IsChinese ? FaceCn : Face;
					Control.Typeface = typeface;
				}

				switch (_label.Ellipsis)
				{
					case EllipsisMode.DisplayFullText:
						_label.LineBreakMode = LineBreakMode.WordWrap;
						Control.SetSingleLine(false);
						SetHypentation(true);
						// The line limit is reset to unlimited only when a positive limit is
						// already set.
						if (Control.MaxLines > 0)
						{
							Control.SetMaxLines(Int32.MaxValue);
						}
						Control.Ellipsize = null;
						break;
					case EllipsisMode.SingleRow:
						_label.LineBreakMode = LineBreakMode.CharacterWrap;
						Control.SetSingleLine(true);
						SetHypentation(false);
						Control.Ellipsize = null;
						break;
					case EllipsisMode.SingleRowTruncated:
						_label.LineBreakMode = LineBreakMode.TailTruncation;
						Control.SetSingleLine(true);
						SetHypentation(false);
						Control.SetMaxLines(1);
						Control.Ellipsize = TextUtils.TruncateAt.End;
						break;
					case EllipsisMode.MultipleRowsTruncated:
						_label.LineBreakMode = LineBreakMode.TailTruncation;
						Control.SetSingleLine(false);
						SetHypentation(true);
						Control.Ellipsize = TextUtils.TruncateAt.End;
						break;
					default:
						Control.SetSingleLine(false);
						SetHypentation(true);
						break;
				}

				// Caps are only ever switched on here. Nothing in this method turns them off
				// again.
				if (fontStyle != null)
				{
					var allCaps = fontStyle.ToUpper;
					if (allCaps)
					{
						Control.SetAllCaps(allCaps);
					}
				}
			}
			catch
			{
				// ignored
			}
			
			// Each soft hyphen (U+00AD) becomes a zero-width space (U+200B). Every other character
			// is copied unchanged, and Control.Text is overwritten on each call.
			if (!string.IsNullOrEmpty(_label.Text))
			{
				List<ushort> dec = new List<ushort>();
				foreach (var ch in _label.Text)
				{
					dec.Add(System.Convert.ToUInt16(ch));
				}

				var ret = new System.Text.StringBuilder(string.Empty);

				foreach (var ch in dec)
				{
					var chSoftHyphen = '\u00ad';
					var chZeroWidth = '\u200B';
					if (ch == chSoftHyphen)
					{
						ret.Append(chZeroWidth);
					}
					else
					{
						ret.Append((char)ch);
					}
				}

				Control.Text = ret.ToString();
			}
		}

		private void SetHypentation(bool enable)
		{
			if (enable)
			{
				// Break strategy and hyphenation frequency are set only from API 23. Older devices
				// keep their defaults.
				if ((int)Build.VERSION.SdkInt >= 23)
				{
					Control.BreakStrategy = BreakStrategy.HighQuality;
					Control.HyphenationFrequency = HyphenationFrequency.Full;
					// This turns on old-style numerals. The disable branch does not clear it.
					Control.FontFeatureSettings = "'onum'";
				}
			}
			else
			{
				if ((int)Build.VERSION.SdkInt >= 23)
				{
					Control.BreakStrategy = BreakStrategy.Simple;
					Control.HyphenationFrequency = HyphenationFrequency.None;
				}
			}
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			// Every property change reapplies the full styling and text.
			FixText();
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			if (Control != null && _label != null && _label.Ellipsis == EllipsisMode.MultipleRowsTruncated)
			{
				double height = b - t;
				var lineHeight = Control.TextSize * Control.LineSpacingMultiplier + Control.LineSpacingExtra;
				// The first line costs TextSize and each further line costs lineHeight. For
				// example, height 100, size 20, multiplier 1 and extra 0 give (100+20-20)/20 = 5
				// lines.
				var lines = (int)((height + lineHeight - Control.TextSize) / lineHeight);
				if (height > 0 && t >= 0 && b > 0 && lines >= 0)
				{
					Control.SetMaxLines(lines);
				}
			}
			// The limit is set before base layout runs, so that layout already uses it.
			base.OnLayout(changed, l, t, r, b);
		}
	}
}
