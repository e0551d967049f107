/*
 * Turns text that contains anchor tags into a FormattedString whose link spans are underlined,
 * coloured and tappable. A tap opens the link through the navigator's browser. Setting Text first
 * removes the label-level tap recognizers added by earlier link sections on iOS, so they do not
 * pile up. It then splits the string into plain and link sections and builds one span per section.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VelbeVik.Navigator;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;

namespace VelbeVik.Controls.BasicControls
{
    public class ExtendedLabelWithHyperlink : ExtendedLabel
    {
        string _text;

        /// <summary>
        /// This property hides the base Text, so the formatted spans are built only when Text is
        /// assigned through this type, and the base Text stays unset.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                // The loop runs backwards so that removing an item does not shift the indices
                // still to be visited. Only recognizers bound to this instance's navigation
                // command are removed.
                for (int i = GestureRecognizers.Count - 1; i >= 0; i--)
                {
                    if (GestureRecognizers[i] is TapGestureRecognizer tap && tap.Command == _navigationCommand)
                    {
                        GestureRecognizers.RemoveAt(i);
                    }
                }
                FormattedText = Convert(_text);
            }
        }

        internal Size MeasureText(double width, double height)
        {
            // Emptiness is judged on FormattedText, because the base Text stays unset when content
            // arrives through this type's Text, so the base check would always measure zero.
            if (FormattedText == null || string.IsNullOrEmpty(FormattedText.ToString()))
            {
                return new Size(0, 0);
            }

            if (FontStyle == null)
            {
                throw new System.ArgumentException("FontStyle is missing");
            }

            FontSize = FontStyle().Size;

            var textSize = Measure(width, height);

            if (Device.RuntimePlatform == Device.UWP)
            {
                var fontStyle = FontStyle();

                double missingHeight;
                // This applies the same UWP height trim as the base label's measurement, driven by
                // the font style's interline, size and DecreaseFactor.
                if (textSize.Request.Height > fontStyle.Interline - fontStyle.Size / 4 + 2)
                {
                    missingHeight = ((double)fontStyle.Interline - fontStyle.Size) / 8;
                    if (missingHeight < 2)
                    {
                        missingHeight = 0;
                    }
                }
                else
                {
                    missingHeight = ((double)fontStyle.Interline - fontStyle.Size) * fontStyle.DecreaseFactor;
                }

                return new Size(textSize.Request.Width, textSize.Request.Height - missingHeight);
            }

            return new Size(textSize.Request.Width, textSize.Request.Height);
        }

        private FormattedString Convert(string textToConvert)
        {
            if (string.IsNullOrEmpty(textToConvert))
            {
                return new FormattedString();
            }

            var span = new FormattedString();

            foreach (StringSection ss in ProcessString(textToConvert))
            {
                span.Spans.Add(CreateSpan(ss));
            }

            return span;
        }

        private static IEnumerable<StringSection> ProcessString(string rawText)
        {
            // The pattern is non-greedy and Singleline, so each match runs from an opening anchor
            // to the nearest closing tag, even across line breaks.
            var hrefMatch = Regex.Matches(rawText, @"(<a.*?>.*?</a>)", RegexOptions.Singleline);
            var matches = new List<StringSection>();

            var runningIndex = 0;

            foreach (Match m in hrefMatch)
            {
                // Example: "See <a href="p">here</a> now" yields "See ", then a link section with
                // Text "here" and Link "p", then " now". An anchor at the very start yields an
                // empty leading section.
                matches.Add(new StringSection() { Text = rawText.Substring(runningIndex, m.Index - runningIndex) });
                runningIndex = m.Index + m.Length;

                // The link is the run of non-whitespace characters inside the double-quoted href
                // value, or empty when nothing matches. The visible text is the match with every
                // tag removed. A section with an empty Link is rendered as plain text.
                var ss = new StringSection()
                {
                    Link = Regex.Match(m.Value, "(?<=href=\")[\\S]+(?=\")").Value,
                    Text = Regex.Replace(m.Value, "<.*?>", string.Empty)
                };

                matches.Add(ss);
            }

            // This adds the text after the last anchor, or the whole string when there is no
            // anchor.
            matches.Add(new StringSection() { Text = rawText.Substring(runningIndex) });

            return matches;
        }

        private Span CreateSpan(StringSection section)
        {
            var s = new Span() { Text = section.Text };
            s.TextColor = Colors.BaseTextColor();
            
            if (!string.IsNullOrEmpty(section.Link))
            {
                // On iOS a recognizer carrying this section's link is also added to the whole
                // label. These are the recognizers the Text setter removes before it rebuilds the
                // spans.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = _navigationCommand,
                        CommandParameter = section.Link
                    });
                }

                s.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    NumberOfTapsRequired = 1,
                    Command = _navigationCommand,
                    CommandParameter = section.Link
                });

                s.TextColor = Colors.UrlColor();
                s.TextDecorations = TextDecorations.Underline;
            }

            return s;
        }

        /// <summary>
        /// The navigator is resolved when a tap runs, not when the label is built. The command
        /// parameter is the section's href value.
        /// </summary>
        readonly Command _navigationCommand = new Command<string>((url) =>
        {
            Resolver.Resolve<INavigator>().ShowBrowser(url, true);
        });

        public class StringSection
        {
            public string Text { get; set; }
            public string Link { get; set; }
        }
    }
}
