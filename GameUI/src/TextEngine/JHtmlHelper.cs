/*
 * Checks that Unity rich-text tags (color, size, b, i) in a string nest properly, and tracks tags
 * left open across consecutive fragments of one text so each fragment can be wrapped to stand
 * alone. Opening and closing tags are found by two regexes, merged into text order and paired on a
 * stack by which named group matched. The open-tag stack persists between UpdateTagMatchStack
 * calls until Reset; a caller reads GetLeftTag before feeding a fragment and GetRightTag after it.
 */
namespace GameUI.TextEngine
{
    public class JHtmlHelper
    {
        /// <summary>
        /// IgnoreCase lets "&lt;COLOR=#FF8800&gt;" match too; the group names double as tag names
        /// when closing tags are rebuilt.
        /// </summary>
        private System.Text.RegularExpressions.Regex _leftTagPattern = new System.Text.RegularExpressions.Regex("(?<color><color=#[a-f0-9]{6}>)|(?<size><size=\\d+>)|(?<b><b>)|(?<i><i>)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        private System.Text.RegularExpressions.Regex _rightTagPattern = new System.Text.RegularExpressions.Regex("(?<color></color>)|(?<size></size>)|(?<b></b>)|(?<i></i>)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// GetGroupNames lists the whole-match group "0" first, so named groups start at index 1;
        /// the closing regex uses the same names in the same order, so indexes compare across both.
        /// </summary>
        private string[] _matchGroupNames;

        /// <summary>
        /// Tags opened in earlier fragments and not yet closed, with the most recently opened on
        /// top.
        /// </summary>
        private System.Collections.Generic.Stack<System.Text.RegularExpressions.Match> _blockTagStack;

        public JHtmlHelper()
        {
            _matchGroupNames = _leftTagPattern.GetGroupNames();
            _blockTagStack = new System.Collections.Generic.Stack<System.Text.RegularExpressions.Match>();
        }

        public bool Validate(string content)
        {
            var matchList = GetTagMatchList(content);
            return CheckTagMatchList(matchList);
        }

        /// <summary>
        /// Merges the two match lists, each already ordered by position, by Index like a merge
        /// step; "&lt;b&gt;x&lt;/b&gt;" gives &lt;b&gt; at 0, then &lt;/b&gt; at 4.
        /// </summary>
        private System.Collections.Generic.List<System.Text.RegularExpressions.Match> GetTagMatchList(string content)
        {
            var leftMatchs = _leftTagPattern.Matches(content);
            var rightMatchs = _rightTagPattern.Matches(content);
            var matchs = new System.Collections.Generic.List<System.Text.RegularExpressions.Match>();
            int leftIndex = 0;
            int rightIndex = 0;
            while (leftIndex < leftMatchs.Count && rightIndex < rightMatchs.Count)
            {
                if (leftMatchs[leftIndex].Index < rightMatchs[rightIndex].Index)
                {
                    matchs.Add(leftMatchs[leftIndex]);
                    leftIndex++;
                    continue;
                }
                matchs.Add(rightMatchs[rightIndex]);
                rightIndex++;
            }

            while (leftIndex < leftMatchs.Count)
            {
                matchs.Add(leftMatchs[leftIndex]);
                leftIndex++;
            }
            while (rightIndex < rightMatchs.Count)
            {
                matchs.Add(rightMatchs[rightIndex]);
                rightIndex++;
            }
            return matchs;
        }

        /// <summary>
        /// Uses a local stack, so validation leaves the fragment-tracking stack untouched. Returns
        /// false at the first closing tag with no open tag or a different kind on top;
        /// "&lt;b&gt;&lt;i&gt;x&lt;/b&gt;&lt;/i&gt;" fails at &lt;/b&gt; because &lt;i&gt; is on
        /// top.
        /// </summary>
        private bool CheckTagMatchList(System.Collections.Generic.List<System.Text.RegularExpressions.Match> matchList)
        {
            var ret = true;
            var stack = new System.Collections.Generic.Stack<System.Text.RegularExpressions.Match>();
            foreach (var match in matchList)
            {
                // Both kinds share one list, so the closing regex is reapplied to each value to
                // tell them apart.
                if (_rightTagPattern.IsMatch(match.Value))
                {
                    if (stack.Count > 0 && GetMatchGroupIndex(stack.Peek()) == GetMatchGroupIndex(match))
                    {
                        stack.Pop();
                        continue;
                    }
                    UnityEngine.Debug.LogError(string.Format("Error:  Unmatched right tag[index {0}, value {1}] found!!",
                                              match.Index, match.Value));
                    return false;
                }
                stack.Push(match);
            }

            // Every opener left on the stack is logged before returning false.
            while (stack.Count > 0)
            {
                var match = stack.Pop();
                UnityEngine.Debug.LogError(string.Format("Error:  Unmatched left tag[index {0}, value {1}] found!!",
                                          match.Index, match.Value));
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Each match from these regexes captures exactly one named group, found by its non-empty
        /// value.
        /// </summary>
        private int GetMatchGroupIndex(System.Text.RegularExpressions.Match match)
        {
            for (int i = 1; i < _matchGroupNames.Length; i++)
            {
                if (!string.IsNullOrEmpty(match.Groups[_matchGroupNames[i]].Value))
                {
                    return i;
                }
            }
            return -1;
        }

        private string GetMatchGroupName(System.Text.RegularExpressions.Match match)
        {
            return _matchGroupNames[GetMatchGroupIndex(match)];
        }

        /// <summary>
        /// CopyTo puts the stack top at index 0, so walking backwards emits open tags outermost
        /// first; a stack built from "&lt;b&gt;&lt;color=#ff0000&gt;" yields that same string.
        /// </summary>
        public string GetLeftTag()
        {
            if (_blockTagStack.Count == 0)
            {
                return string.Empty;
            }
            var stackList = new System.Text.RegularExpressions.Match[_blockTagStack.Count];
            _blockTagStack.CopyTo(stackList, 0);
            var sb = new System.Text.StringBuilder();
            for (int i = stackList.Length - 1; i >= 0; i--)
            {
                sb.Append(stackList[i].Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Walks from the top so tags close innermost first, giving "&lt;/color&gt;&lt;/b&gt;" for
        /// the same stack; closers carry no attribute.
        /// </summary>
        public string GetRightTag()
        {
            if (_blockTagStack.Count == 0)
            {
                return string.Empty;
            }
            var stackList = new System.Text.RegularExpressions.Match[_blockTagStack.Count];
            _blockTagStack.CopyTo(stackList, 0);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < stackList.Length; i++)
            {
                sb.Append(string.Format("</{0}>", GetMatchGroupName(stackList[i])));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Unlike validation, a closing tag that doesn't match the top is skipped instead of
        /// failing, and the stack carries over to later fragments.
        /// </summary>
        public void UpdateTagMatchStack(string elementFragmentContent)
        {
            var matchList = GetTagMatchList(elementFragmentContent);
            foreach (var match in matchList)
            {
                if (_rightTagPattern.IsMatch(match.Value))
                {
                    if (_blockTagStack.Count > 0 && GetMatchGroupIndex(_blockTagStack.Peek()) == GetMatchGroupIndex(match))
                    {
                        _blockTagStack.Pop();
                    }
                    continue;
                }
                _blockTagStack.Push(match);
            }
        }

        /// <summary>
        /// Empties the stack so GetLeftTag and GetRightTag return empty strings until new openers
        /// arrive.
        /// </summary>
        public void Reset()
        {
            _blockTagStack.Clear();
        }
    }
}
