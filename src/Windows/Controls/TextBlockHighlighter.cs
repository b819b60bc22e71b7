/*
 * An attached property gives a TextBlock a set of regular expressions, and its inlines are rebuilt
 * so that the matched text shows on a yellow background. Matches from all patterns are sorted by
 * start, overlapping or touching ones are merged, and the text is cut into alternating plain and
 * highlighted runs. A shared descriptor watches Text on each block that has patterns, so a text
 * change also triggers a rebuild. A static list of blocks being rebuilt keeps a rebuild from
 * starting again for the same block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Obrotro.Windows.Controls {
	public class TextBlockHighlighter {
		public static readonly DependencyProperty HighlightPatternsProperty =
			DependencyProperty.RegisterAttached("HighlightPatterns", typeof(IEnumerable<Regex>), typeof(TextBlockHighlighter),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnHighlightPatternsChanged));

		public static IEnumerable<Regex> GetHighlightPatterns(TextBlock tb) {
				return (IEnumerable<Regex>)tb.GetValue(HighlightPatternsProperty);
		}

		public static void SetHighlightPatterns(TextBlock tb, IEnumerable<Regex> pattern) {
			tb.SetValue(HighlightPatternsProperty, pattern);
		}

		private static void OnHighlightPatternsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TextBlock tb = (TextBlock)d;
			// Handlers are attached only when patterns go from null to set and detached only on
			// the reverse, so swapping one pattern set for another keeps a single subscription.
			if (e.OldValue == null && e.NewValue != null) {
				_textBlockPropertyDescriptor.AddValueChanged(tb, OnTextChanged);
				tb.Loaded += OnLoaded;
				tb.Unloaded += OnUnloaded;
			} else if (e.OldValue != null && e.NewValue == null) {
				_textBlockPropertyDescriptor.RemoveValueChanged(tb, OnTextChanged);
				tb.Loaded -= OnLoaded;
				tb.Unloaded -= OnUnloaded;
			}
			UpdateHighlight(tb);
		}

		// The descriptor holds each text block that it watches: it lets go of one that leaves the
		// window, so that it can be collected, and watches it again when it comes back.
		private static void OnLoaded(object sender, RoutedEventArgs e) {
			TextBlock tb = (TextBlock)sender;
			// Removing before adding keeps a repeated Loaded from attaching the text handler
			// twice.
			_textBlockPropertyDescriptor.RemoveValueChanged(tb, OnTextChanged);
			_textBlockPropertyDescriptor.AddValueChanged(tb, OnTextChanged);
			UpdateHighlight(tb);
		}

		private static void OnUnloaded(object sender, RoutedEventArgs e) {
			_textBlockPropertyDescriptor.RemoveValueChanged(sender, OnTextChanged);
		}

		private static readonly DependencyPropertyDescriptor _textBlockPropertyDescriptor =
			DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));

		private static void OnTextChanged(object sender, EventArgs e) {
			UpdateHighlight((TextBlock)sender);
		}

		private static readonly List<TextBlock> _currentlyUpdating = new List<TextBlock>();

		private static void UpdateHighlight(TextBlock tb) {
			// Guards against re-entry, for example from a Text change raised while the inlines are
			// rebuilt.
			if (_currentlyUpdating.Contains(tb)) return;
			_currentlyUpdating.Add(tb);
			try {
				List<Regex> highlightPatterns = (GetHighlightPatterns(tb) ?? Enumerable.Empty<Regex>()).ToList();
				string text = tb.Text;
				// Sorting by match start is required, because MinimizeHighlightRegions only merges
				// neighbouring entries.
				var highlightRegions = Enumerable.SelectMany(highlightPatterns, regex => regex.Matches(text).Cast<Match>(), (regex, match) => new { regex, match })
					.OrderBy(a => a.match.Index).Select(a => new HighlightRegion { Start = a.match.Index, Length = a.match.Length }).ToList();
				highlightRegions = MinimizeHighlightRegions(highlightRegions).ToList();
				var runs = GetRuns(text, highlightRegions).ToList();
				// If the new runs equal the current inlines in count, text and background, the
				// block is left untouched; Brushes.Yellow is one shared brush, so the background
				// comparison by reference holds.
				if (runs.Count == tb.Inlines.Count) {
					bool changed = false;
					int i = 0;
					foreach (Inline inline in tb.Inlines) {
						Run run = inline as Run;
						if (run == null || run.Background != runs[i].Background || run.Text != runs[i].Text) {
							changed = true;
							break;
						}
						i++;
					}
					if (!changed) return;
				}
				tb.Inlines.Clear();
				foreach (Run run in runs) tb.Inlines.Add(run);
			} finally {
				_currentlyUpdating.Remove(tb);
			}
		}

		/// <summary>
		/// For "abcdef" with region {2,2}, this yields "ab", a yellow "cd", then "ef"; empty text
		/// with no regions yields no runs.
		/// </summary>
		private static IEnumerable<Run> GetRuns(string text, IEnumerable<HighlightRegion> highlightRegions) {
			int prevHighlightEnd = 0;
			foreach (HighlightRegion highlightRegion in highlightRegions) {
				if (prevHighlightEnd < highlightRegion.Start) yield return new Run(text.Substring(prevHighlightEnd, highlightRegion.Start - prevHighlightEnd));
				yield return new Run(text.Substring(highlightRegion.Start, highlightRegion.Length)) { Background = Brushes.Yellow };
				prevHighlightEnd = highlightRegion.Start + highlightRegion.Length;
			}
			if (prevHighlightEnd < text.Length) yield return new Run(text.Substring(prevHighlightEnd));
		}

		private class HighlightRegion {
			public int Start { get; set; }
			public int Length { get; set; }
		}

		/// <summary>
		/// Regions are merged in place: {0,3},{2,4},{7,1} gives {0,3} grown to length 6 (2+4-0),
		/// then {7,1}, because 7 is past 6.
		/// </summary>
		private static IEnumerable<HighlightRegion> MinimizeHighlightRegions(IList<HighlightRegion> highlightRegions) {
			for (int i = 0; i < highlightRegions.Count; i++) {
				var hr = highlightRegions[i];
				while (i < highlightRegions.Count - 1) {
					var next = highlightRegions[i + 1];
					if (next.Start > hr.Start + hr.Length) break;
					// Max keeps a region lying wholly inside hr from shortening it.
					hr.Length = Math.Max(hr.Length, next.Start + next.Length - hr.Start);
					i++;
				}
				yield return hr;
			}
		}
	}
}
