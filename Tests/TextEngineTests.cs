/*
 * Lays out rich text and graphics in a JTextBlock of fixed line width and reads the result back
 * from the objects it builds: each line holds a child RectTransform per fragment, carrying a Text
 * or an Image. Tag balance is checked with JHtmlHelper.Validate, whose failures are logged.
 */
using System.Linq;
using GameUI.TextEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TextEngineTests : EngineTest
    {
        private static RectTransform[] Fragments(JTextBlock block)
        {
            // Flattens the fragments of every line in line order, so indexes count across lines.
            return block.Lines.SelectMany(line => Enumerable.Range(0, line.GameObject.transform.childCount)
                                                            .Select(i => (RectTransform)line.GameObject.transform.GetChild(i)))
                        .ToArray();
        }

        [Fact]
        public void RichTextIsLaidOutInLinesWithBalancedTagsInEveryFragment()
        {
            var block = new JTextBlock(60);
            block.Layout(new JTextElement("<color=#ff0000>red <b>bold</b></color> words\n\n\nnext line", block));

            var fragments = Fragments(block);
            var texts = fragments.Select(f => f.GetComponent<Text>().text).ToArray();
            // Tags still open at a line break are closed at the end of that fragment and opened
            // again in the next, so "bold" split into "bo" and "ld" keeps its color and bold in
            // both.
            Assert.Equal(new[]
            {
                "<color=#ff0000>red <b>bo</b></color>",
                "<color=#ff0000><b>ld</b></color> wor",
                "ds",
                "next l",
                "ine"
            }, texts);
            Assert.All(texts, text => Assert.True(block.HtmlHelper.Validate(text)));
            // Only the fragment ended by the newlines is wider than the line, and it is three lines tall.
            Assert.Equal(new[] { "ds" }, fragments.Where(f => f.sizeDelta.x > 60).Select(f => f.GetComponent<Text>().text));
            Assert.Equal(new Vector2(62, 60), fragments[2].sizeDelta);
            // Lines are 20 apart until the "ds" fragment, which is 60 tall, so the line after it
            // starts at -40 - 60 = -100.
            Assert.Equal(new[] { 0f, -20f, -40f, -100f, -120f }, block.Lines.Select(line => line.Position.y));
        }

        [Fact]
        public void GraphicWiderThanTheLineIsAbortedAndTheLayoutGoesOn()
        {
            var block = new JTextBlock(50);
            var tooWide = new JGraphicElement(new Vector2(80, 10), block);
            block.Layout(new JTextElement("ab", block), tooWide, new JGraphicElement(new Vector2(40, 30), block),
                         new JTextElement("c", block));

            // The 80-wide graphic cannot fit a 50-wide line, so it is logged, marked finished and
            // given no fragment; the three fragments are "ab", the 40 by 30 image and "c".
            Assert.Contains("Graphic Element width should smaller than line max width", Log);
            Assert.True(tooWide.IsFinished);
            var fragments = Fragments(block);
            Assert.Equal(3, fragments.Length);
            Assert.NotNull(fragments[1].GetComponent<Image>());
            Assert.Equal(new Vector2(40, 30), fragments[1].sizeDelta);
            Assert.Equal(2, block.Lines.Count);
            // With two lines and fragments in line order, the image and "c" share the second line.
            Assert.Same(fragments[2].parent, fragments[1].parent);
        }

        [Fact]
        public void ValidateAcceptsPairedTagsAndRejectsCrossedOrUnclosedOnes()
        {
            var helper = new JHtmlHelper();

            Assert.True(helper.Validate("<color=#00ff00>a<b>b</b></color><size=3><i>c</i></size>"));
            Assert.False(helper.Validate("<b><i>x</b></i>"));
            // In "<b><i>x</b></i>" the first closing tag, "</b>", starts at index 7 while "<i>" is
            // still open.
            Assert.Contains("Unmatched right tag[index 7, value </b>]", Log);
            Assert.False(helper.Validate("<b>x"));
            Assert.Contains("Unmatched left tag[index 0, value <b>]", Log);
        }
    }
}
