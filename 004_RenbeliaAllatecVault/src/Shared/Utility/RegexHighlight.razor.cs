/*
 * Renders Text inside a MudText, wrapping the parts that match Pattern in mark elements styled by
 * HighlightedStyle. SplitRegex turns a chain of lookaheads into one plain pattern per term.
 * GetSegmentsFromRegex collects the start and end of every non-empty match, and
 * GetHighlightedSegments turns those spans into one flag per character. GetMarkup then walks the
 * text once, opening and closing marks where the flag changes and HTML-escaping each character,
 * and returns the result as a MarkupString.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Renbelia.Allatec.Vault.Shared.Utility
{
    public class RegexHighlight : ComponentBase
    {
        [Parameter, EditorRequired]
        public string Pattern { get; set; }

        [Parameter, EditorRequired]
        public string Text { get; set; }

        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public string HighlightedStyle { get; set; }

        [Parameter]
        public Typo Typo { get; set; }

        [Parameter]
        public Color Color { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Style", Style);
            builder.AddAttribute(2, "Typo", Typo);
            builder.AddAttribute(3, "Color", Color);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, GetMarkup())));
            builder.CloseComponent();
        }

        private MarkupString GetMarkup()
        {
            // Null or empty text renders nothing and skips the regex work.
            if (String.IsNullOrEmpty(Text)) { return (MarkupString)""; }

            var builder = new StringBuilder();

            // Holds one flag per character of Text, true where any match covers that character.
            var not_matched = GetHighlightedSegments(GetSegmentsFromRegex(Text, Pattern), Text);

            // Tracks whether a mark is open, so each run of flagged characters gets one opening
            // and one closing tag. For Text "a<b" with Pattern "<", the output is a, an opening
            // mark, &lt;, a closing mark, then b.
            bool on_highlight = false;
            for (int i = 0; i < Text.Length; i++)
            {
                if (not_matched[i] && !on_highlight)
                {
                    builder.Append($"<mark style=\"{HighlightedStyle}\">");
                    on_highlight = true;
                }
                if (!not_matched[i] && on_highlight)
                {
                    builder.Append($"</mark>");
                    on_highlight = false;
                }

                // Escaping each character keeps the text from being read as markup, because the
                // result is passed on as a MarkupString.
                builder.Append(Text[i] switch { '<' => "&lt;", '>' => "&gt;", '&' => "&amp;", '"' => "&quot;", _ => Text[i].ToString() });
            }

            // Closes a run that reaches the end of the text.
            if (on_highlight)
            {
                builder.Append("</mark>");
            }

            return (MarkupString)builder.ToString();
        }

        /// <summary>
        /// Spans are end-exclusive start and end pairs from all terms and may overlap.
        /// Regex.Matches throws ArgumentException for a term that is not a valid pattern.
        /// </summary>
        private static List<Tuple<int, int>> GetSegmentsFromRegex(string text, string pattern)
        {
            var spans = new List<Tuple<int, int>>();
            
            foreach (var pat in SplitRegex(pattern))
            {
                foreach (Match match in Regex.Matches(text, pat))
                {
                    // Zero-length matches would add empty spans, so they are skipped.
                    if (match.Length <= 0) { continue; }
                    spans.Add(new Tuple<int, int>(match.Index, match.Index + match.Length));
                }
            }

            return spans;
        }

        /// <summary>
        /// Pattern must not be null, since StartsWith is called on it. A pattern that does not
        /// start with a lookahead is used whole, minus a leading .*, which would otherwise stretch
        /// each match back to the start of its line.
        /// </summary>
        private static IEnumerable<string> SplitRegex(string pattern)
        {
            if (!pattern.StartsWith("(?=", StringComparison.Ordinal))
            {
                if (pattern.StartsWith(".*", StringComparison.Ordinal))
                {
                    yield return pattern.Substring(2);
                }
                else
                {
                    yield return pattern;
                }
                yield break;
            }

            // Splits a lookahead chain into terms: "(?=.*foo)(?=.*bar)" gives "(?=.*foo" and
            // ".*bar)". The loop and the trim below turn these into "foo" and "bar", and each is
            // then matched on its own.
            var words = pattern.Split(")(?=");

            for (int i = 0; i < words.Length; i++)
            {
                if (words[i].StartsWith("(?=", StringComparison.Ordinal))
                {
                    words[i] = words[i].Substring(3);
                }
                if (words[i].StartsWith(".*", StringComparison.Ordinal))
                {
                    words[i] = words[i].Substring(2);
                }
            }

            // Removes the closing parenthesis of the last lookahead, and only that one, so a
            // trailing ')' of the term stays.
            if (words[words.Length - 1].EndsWith(')'))
                words[words.Length - 1] = words[words.Length - 1][..^1];

            foreach(var word in words)
            {
                yield return word;
            }
        }

        /// <summary>
        /// Checks every character against every span, so overlapping or adjacent spans simply
        /// merge. The cost grows with text length times span count.
        /// </summary>
        private static Span<bool> GetHighlightedSegments(IEnumerable<Tuple<int, int>> se_points, string text)
        {
            var points = new List<Tuple<int, int>>(FormatPoints(se_points));
            var is_highlighted = new Span<bool>(new bool[text.Length]);

            for (int i = 0; i < text.Length; i++)
            {
                foreach (var band in points)
                {
                    // contains
                    is_highlighted[i] = (band.Item1 <= i && band.Item2 > i) || is_highlighted[i];
                }
            }

            return is_highlighted;
        }

        /// <summary>
        /// Puts each pair in start-then-end order, so a reversed pair such as (7, 3) becomes (3, 7)
        /// and still marks characters 3 to 6.
        /// </summary>
        private static IEnumerable<Tuple<int, int>> FormatPoints(IEnumerable<Tuple<int, int>> se_points)
        {
            foreach (var se in se_points)
            {
                yield return se.Item1 > se.Item2 ? Flip(se) : se;
            }
        }

        private static Tuple<int, int> Flip(Tuple<int, int> t)
        {
            return new Tuple<int, int>(t.Item2, t.Item1);
        }

    }
}
